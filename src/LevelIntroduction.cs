/*
 * Plays a level entrance when the static doAnimationOnLoad flag is set. It picks the title whose
 * first three characters match Transitions.lastLoadedScene, shows the top and bottom bars, and
 * jumps the player in from 10 units left of and 20 units below the spawn point. During the jump,
 * LateUpdate switches between the jump and fall clips by comparing rigidbody height between
 * frames. When the tween completes, JumpComplete lands the player and slides the bars out, and 0.6
 * seconds later ResetPlayer restores physics, sorting, input and the camera.
 */
using DG.Tweening;
using MEC;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LevelIntroduction : MonoBehaviour
{
    /// <summary>
    /// Start reads and clears this flag, so the intro runs once each time the flag is set.
    /// </summary>
    public static bool doAnimationOnLoad;

    #region References
    [Header("Data")]
    [TextArea]
    public string[] levelNamesAndTitles;

    [Header("References")]
    [SerializeField] private RectTransform top;
    [SerializeField] private RectTransform bottom;
    [SerializeField] private Text levelText;
    #endregion

    #region Miscellaneous
    private string levelTitle;
    private int velocityDir;
    private int plrSortOrder;
    private float lastY;
    private bool jumpAnimating;
    private bool fallPlaying;
    #endregion

    private IEnumerator<float> DoAnimation()
    {
        yield return Timing.WaitForOneFrame;

        yield return Timing.WaitForOneFrame;

        var origin = Player.instance.transform.position;
        levelText.DOColor(Color.white, 0.5f).SetEase(Ease.Linear);
        CameraController.instance.camMovementEnabled = false;

        //Set player position and action
        Player.instance.physicsDisabled = true;
        Player.instance.transform.position = origin - new Vector3(10f, 20f);
        // The sorting order is saved so ResetPlayer can restore it, but ResetPlayer sets the
        // sorting layer back to the fixed name "Player".
        plrSortOrder = Player.instance.sprite.sortingOrder;
        Player.instance.sprite.sortingLayerName = "TransitionUI";
        Player.instance.sprite.sortingOrder = 2;

        yield return Timing.WaitForSeconds(0.5f);

        AudioManager.instance.PlaySound(SoundEffects.Player, "Jump", false, 0.4f, 1f);

        // Jumps to origin with a jump power of 6, a single jump and a 1.6 second linear tween, and
        // calls JumpComplete when it ends.
        Player.instance.transform.DOJump(origin, 6f, 1, 1.6f, false).SetEase(Ease.Linear).OnComplete(JumpComplete);
        Player.instance.anim.Play("Jump");
        Player.instance.anim.SetBool("Falling", true);
        Player.instance.anim.SetBool("Jumping", true);

        lastY = Player.instance.rb.position.y;
        //Make sure the animation can be seen immediately
        transform.position = CameraController.instance.transform.position.ToVector2();

        yield return Timing.WaitForOneFrame;

        //Make sure this doesn't start before the animation has had one frame to play
        jumpAnimating = true;
    }

    private void JumpComplete()
    {
        jumpAnimating = false;
        Player.instance.anim.SetBool("Falling", false);
        Player.instance.anim.SetBool("Jumping", false);
        Player.instance.anim.Play("Land");

        SpriteSquishing.FloorSquish(Player.instance.spriteContainer.transform, 0.05f, 0.1f, 1f);

        // Each bar moves off by its own height over 0.6 seconds, the same delay ResetPlayer waits
        // before hiding both bars.
        top.DOAnchorPosY(top.sizeDelta.y, 0.6f).SetEase(Ease.InQuad);
        bottom.DOAnchorPosY(-bottom.sizeDelta.y, 0.6f).SetEase(Ease.InQuad);

        Timing.RunCoroutine(ResetPlayer().CancelWith(gameObject));
    }

    private IEnumerator<float> ResetPlayer()
    {
        yield return Timing.WaitForSeconds(0.6f);
        Player.instance.physicsDisabled = false;
        Player.instance.sprite.sortingOrder = plrSortOrder;
        Player.instance.sprite.sortingLayerName = "Player";
        PlayerInput.instance.EnableInput();
        CameraController.instance.camMovementEnabled = true;

        top.gameObject.SetActive(false);
        bottom.gameObject.SetActive(false);
    }

    private void Start()
    {
        if (doAnimationOnLoad)
        {
            doAnimationOnLoad = false;

            PlayerInput.instance.DisableInput();

            for(int i = 0; i < levelNamesAndTitles.Length; i++)
            {
                var nameAndTitle = levelNamesAndTitles[i];

                // Every entry needs at least three characters for Substring(0, 3). If none
                // matches, levelTitle keeps whatever value it already had.
                if (nameAndTitle.Substring(0, 3) == Transitions.lastLoadedScene)
                {
                    levelTitle = levelNamesAndTitles[i];
                    break;
                }
            }

            #region Set Title
            levelText.color = new Color(1f, 1f, 1f, 0f);
            levelText.text = levelTitle;
            #endregion

            top.gameObject.SetActive(true);
            bottom.gameObject.SetActive(true);

            //Set canvas proper
            var canvas = GetComponent<Canvas>();
            canvas.worldCamera = CameraController.instance.cam;
            canvas.sortingLayerName = "TransitionUI";

            //Start animations
            Timing.RunCoroutine(DoAnimation().CancelWith(gameObject));
        }
    }

    private void LateUpdate()
    {
        if (jumpAnimating)
        {
            // Mathf.Sign returns 1 for zero, so a frame with no height change counts as going up.
            // For example, y moving from 3.2 to 3.0 gives -1, which starts the fall clip.
            velocityDir = (int)Mathf.Sign(Player.instance.rb.position.y - lastY);
            lastY = Player.instance.rb.position.y;

            //Going up
            if(velocityDir > 0)
            {
                fallPlaying = false;

                Player.instance.anim.Play("Jump");
                Player.instance.anim.SetBool("Jumping", true);
            }

            //Going down
            else if(velocityDir <= 0 && !fallPlaying)
            {
                fallPlaying = true;

                Player.instance.anim.Play("FallEntranceJump");
                Player.instance.anim.SetBool("Jumping", false);
            }
        }
    }
}
