/*
 * Animates one digit counting up from 1 to n, playing the animated flipper's Flip animation once
 * per step. While a flip runs, Update matches the flipper's current frame to mask sprites, so the
 * old and new digits are revealed in step with the flip. When the flipper object turns inactive,
 * OnAnimationCompleted makes the new digit the old one. DisplayNumberSkipAnimation jumps straight
 * to the final digit.
 */
using UnityEngine;
using System.Collections.Generic;
using MEC;

namespace EndCard
{
    public class NumberFlipper : MonoBehaviour
    {
        [SerializeField] private GameObject animatedFlipper;
        [SerializeField] private SpriteRenderer oldNumber, newNumber;
        [SerializeField] private SpriteMask oldNumberMask, newNumberMask;
        private Sprite[] numbers, flipperSprites, oldNumberMaskSprites, newNumberMaskSprites;
        private Animator flipperAnim;
        private SpriteRenderer flipperSprite;
        private Dictionary<Sprite, Sprite> oldMaskFlipperSprites = new Dictionary<Sprite, Sprite>();
        private Dictionary<Sprite, Sprite> newMaskFlipperSprites = new Dictionary<Sprite, Sprite>();
        /// <summary>
        /// Static and shared by every flipper. EndCardMain also reads it to size its waits.
        /// </summary>
        public static float flipperSpeed = 5f;

        private FlipperComponents components;
        private MEC.CoroutineHandle flipCoroutine;
        private bool animating;

        private void Start()
        {
            // Expects one FlipperComponents in the scene. Both mask arrays must be parallel to
            // flipperSprites, and a repeated flipper sprite makes Add throw.
            components = FindObjectOfType<FlipperComponents>();

            numbers = components.numbers;
            flipperSprites = components.flipperSprites;
            oldNumberMaskSprites = components.oldNumberMaskSprites;
            newNumberMaskSprites = components.newNumberMaskSprites ;
            flipperAnim = animatedFlipper.GetComponent<Animator>();
            flipperSprite = animatedFlipper.GetComponent<SpriteRenderer>();

            for (int i = 0; i < flipperSprites.Length; i++)
            {
                oldMaskFlipperSprites.Add(flipperSprites[i], oldNumberMaskSprites[i]);
                newMaskFlipperSprites.Add(flipperSprites[i], newNumberMaskSprites[i]);
            }
        }

        public void DisplayNumber(int n)
        {
            // The handle is kept so a skip can kill this coroutine.
            flipCoroutine = Timing.RunCoroutine(_DisplayNumber(n));
        }

        /// <summary>
        /// -1 means no count has started since the last skip. It is set only once the coroutine
        /// runs a frame later, so a skip before then returns false.
        /// </summary>
        private int number = -1;
        public bool DisplayNumberSkipAnimation()
        {
            if (number >= 0)
            {
                // Shows the final digit and copies it to the old digit at once, then hides the
                // flipper and stops the count.
                newNumber.sprite = numbers[number];
                OnAnimationCompleted();
                animatedFlipper.SetActive(false);
                Timing.KillCoroutines(flipCoroutine);
                number = -1;
                return true;
            }
            return false;
        }

        private IEnumerator<float> _DisplayNumber(int n)
        {
            yield return float.NegativeInfinity;

            number = n;

            // Larger digits flip faster, with a floor of 2. With ten digit sprites, 9 gives 9 / 9
            // × 5 = 5, while 3 gives 1.67, which is raised to 2.
            flipperAnim.speed = Mathf.Clamp(n / (float)(numbers.Length - 1) * flipperSpeed, 2, float.PositiveInfinity);

            for (int i = 1; i <= n; i++)
            {
                newNumber.sprite = numbers[i];
                animatedFlipper.SetActive(true);
                flipperAnim.Play("Flip");
                animating = true;
                AudioManager.instance.PlaySound(SoundEffects.UI, "Count", false, 0f, 1f);

                // Each step waits until the flipper object is deactivated before showing the next
                // digit.
                while (animatedFlipper.activeInHierarchy)
                    yield return float.NegativeInfinity;
            }
        }

        private void OnAnimationCompleted()
        {
            animating = false;
            oldNumber.sprite = newNumber.sprite;
            // Index 0 of each mask array is the resting state after a flip.
            newNumberMask.sprite = newNumberMaskSprites[0];
            oldNumberMask.sprite = oldNumberMaskSprites[0];
        }

        private void Update()
        {
            if (animating)
            {
                // Array.Find returns null when the current frame is not a flipper sprite, and the
                // masks are then left unchanged.
                Sprite matchingSprite = System.Array.Find(flipperSprites, sprite => sprite == flipperSprite.sprite);
                if (matchingSprite)
                {
                    oldNumberMask.sprite = oldMaskFlipperSprites[matchingSprite];
                    newNumberMask.sprite = newMaskFlipperSprites[matchingSprite];
                }
                
                if (!animatedFlipper.activeInHierarchy)
                {
                    OnAnimationCompleted();
                }
            }
        }
    }
}
