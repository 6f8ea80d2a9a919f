/*
 * Plays a looping ghost demo in which Pistachio jumps, glides with the parasol and stab-bounces
 * three times, then swaps mid-air to Banana for two wall jumps, idles and restarts from startPos.
 * The loop is an MEC coroutine tied to this GameObject with CancelWith, and each step waits on
 * DOTween tweens that move this transform. Update reads the stabbing flag, which the loop sets and
 * SwapToBanana clears, and flips the stab animation between up and down as the vertical motion
 * changes. Several targets are absolute world coordinates, so the sequence depends on where the
 * object sits in the scene.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using MEC;
using UnityEngine;

public class TutorialGhost_Combine4 : MonoBehaviour
{
    // glide, parasol stab, then wall jump

    [SerializeField] private Animator pistachio, banana;
    [SerializeField] private GameObject pow;
    [SerializeField] private ParticleSystem swapParticle;

    /// <summary>
    /// Captured in Start; each loop returns here, and the bounce heights are measured from its y.
    /// </summary>
    private Vector3 startPos;
    private SpriteRenderer bananaSprite;
    private bool stabbing;
    /// <summary>
    /// Height and direction from the previous frame, used by Update to detect when the vertical
    /// motion reverses.
    /// </summary>
    private float lastY;
    private int lastDir;

    // Start is called before the first frame update
    private void Start()
    {
        startPos = transform.position;
        TutorialGhost_Main.SetSpriteTransparency(new GameObject[] { pistachio.gameObject, banana.gameObject, pow });
        TutorialGhost_Main.SetParticleTransparency(swapParticle);
        bananaSprite = banana.GetComponent<SpriteRenderer>();
        // CancelWith ties the loop's lifetime to this GameObject.
        Timing.RunCoroutine(GlideStabAndWallJump().CancelWith(gameObject));
    }

    private void Pow()
    {
        // A copy of the pow template is shown at the template's position for 0.07 s, so each
        // impact flashes without touching the template itself.
        GameObject powClone = Instantiate(pow);
        powClone.transform.position = pow.transform.position;
        powClone.SetActive(true);
        Destroy(powClone, 0.07f);
    }

    private IEnumerator<float> SwapToBanana()
    {
        // Started just before the one-second jump to the wall, so the swap happens halfway through
        // it. Clearing stabbing stops Update from replaying stab animations on the hidden
        // Pistachio, and the local position reset undoes the 0.321 stab offset.
        yield return Timing.WaitForSeconds(0.5f);
        
        swapParticle.Emit(10);
        pistachio.gameObject.SetActive(false);
        pistachio.transform.localPosition = Vector2.zero;
        stabbing = false;
        banana.gameObject.SetActive(true);
        banana.SetBool("Jumping", true);
    }

    private IEnumerator<float> GlideStabAndWallJump()
    {
        while (true)
        {
            transform.position = startPos;
            pistachio.gameObject.SetActive(true);
            banana.gameObject.SetActive(false);
            yield return Timing.WaitForSeconds(TutorialGhost_Main.waitTime);
            
            // Pistachio jump.
            pistachio.SetBool("Jumping", true);
            pistachio.Play("Jump");
            // Hop 4 right and 5 up, with a peak of 1, over 0.8 s.
            yield return Timing.WaitUntilDone(transform.DOJump(startPos + new Vector3(4f, 5f), 1f, 1, 0.8f).SetEase(Ease.Linear).WaitForCompletion());

            // Glide
            pistachio.SetBool("Gliding", true);
            pistachio.Play("Pistachio_GlideWithParasol");
            yield return Timing.WaitUntilDone(transform.DOMove(new Vector3(211f, 250f, 0f), 1f).SetEase(Ease.Linear).WaitForCompletion());
            // The separate X and Y tweens use different eases and are not awaited, so the stab
            // begins while the ghost curves down to 0.15 below the start height.
            transform.DOMoveX(212f, 0.35f).SetEase(Ease.OutSine);
            transform.DOMoveY(startPos.y - 0.15f, 0.35f).SetEase(Ease.InSine);

            // Stab down
            pistachio.SetBool("Gliding", false);
            pistachio.SetBool("Jumping", false);
            pistachio.SetBool("ParasolStabbing", true);
            pistachio.SetBool("Falling", true);
            pistachio.Play("ParasolStabDown");
            // The sprite is raised to fit the stab pose; SwapToBanana puts it back.
            pistachio.transform.localPosition = new Vector2(0, 0.321f);
            stabbing = true;

            // This wait matches the 0.35 s landing tweens, so the first Pow flashes on contact.
            yield return Timing.WaitForSeconds(0.35f);
            Pow();
            
            // Two bounces, each moving 3 right with a peak of 2 and landing back at the start
            // height.
            for (int i = 0; i < 2; i++)
            {
                Vector3 moveTo = new Vector3(transform.position.x + 3f, startPos.y, 0f);
                yield return Timing.WaitUntilDone(transform.DOJump(moveTo, 2f, 1, 0.75f).SetEase(Ease.Linear).WaitForCompletion());
                Pow();
            }
            
            // Get coin
            Vector3 finalPos = new Vector3(transform.position.x + 3f, startPos.y + 2.5f, 0f);
            yield return Timing.WaitUntilDone(transform.DOJump(finalPos, 2f, 1, 0.75f).SetEase(Ease.Linear).WaitForCompletion());
            Pow();
            // Run as a separate coroutine so the swap happens during the next jump instead of
            // pausing the loop.
            Timing.RunCoroutine(SwapToBanana().CancelWith(gameObject));

            // Wall jump
            finalPos = new Vector3(223.5f, 253f, 0f);
            yield return Timing.WaitUntilDone(transform.DOJump(finalPos, 2f, 1, 1f).SetEase(Ease.Linear).WaitForCompletion());
            
            // Wall slide
            banana.SetBool("WallSliding", true);
            banana.Play("Banana_WallSlide");
            yield return Timing.WaitUntilDone(transform.DOMoveY(transform.position.y - 0.75f, 0.35f).SetEase(Ease.Linear).WaitForCompletion());

            // Wall jump in the other direction while moving down
            bananaSprite.flipX = true;
            banana.Play("Jump");
            banana.SetBool("Jumping", true);
            banana.SetBool("WallSliding", false);
            // A jump power of 0 makes this a straight diagonal move of 3 left and 4 up.
            yield return Timing.WaitUntilDone(transform.DOJump(transform.position + new Vector3(-3f, 4f), 0f, 1, 0.6f).SetEase(Ease.Linear).WaitForCompletion());
            
            // Wall slide
            banana.SetBool("WallSliding", true);
            banana.SetBool("Jumping", false);
            banana.Play("Banana_WallSlide");
            yield return Timing.WaitUntilDone(transform.DOMoveY(transform.position.y - 0.3f, 0.15f).SetEase(Ease.Linear).WaitForCompletion());
            
            // Wall jump in the last direction
            bananaSprite.flipX = false;
            banana.Play("Jump");
            banana.SetBool("Jumping", true);
            banana.SetBool("WallSliding", false);
            yield return Timing.WaitUntilDone(transform.DOJump(new Vector3(225f, 260f), 0.7f, 1, 0.8f).SetEase(Ease.Linear).WaitForCompletion());
            
            // Banana stops jumping
            banana.SetBool("Jumping", false);
            banana.Play("Idle");
            yield return Timing.WaitForSeconds(TutorialGhost_Main.waitTime);
        }
    }

    private void Update()
    {
        // Face stabbing animation in the right direction
        if (stabbing)
        {
            // Mathf.Sign returns 1 for zero, so a frame with no vertical movement counts as moving
            // up.
            int direction = (int)Mathf.Sign(transform.position.y - lastY);
            // The animation is replayed only when the direction flips, not on every frame.
            if (lastDir != direction)
            {
                if (direction > 0)
                {
                    pistachio.Play("ParasolStabUp");
                }
                else
                {
                    pistachio.Play("ParasolStabDown");
                }
            }
            lastDir = direction;
            lastY = transform.position.y;
        }
    }
}
