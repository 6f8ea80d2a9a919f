/*
 * When the player first enters this trigger, input is disabled, the player is frozen and made
 * invincible, and a coroutine covers the screen. It then loads the named level chunk, places the
 * player on the ground at moveTo and records sectionNum in SectionUnload.section. Once the screen
 * uncovers, the player is dropped 15 units below moveTo and launched upward. Input and camera
 * movement come back when that rise stops. The used flag limits the trigger to a single run.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Level2Transitions : MonoBehaviour
{
    /// <summary>
    /// Upward speed given when the player reappears below moveTo; control returns once the vertical
    /// velocity drops to zero or below.
    /// </summary>
    private const float yVelocityAfterTransition = 39f;

    /// <summary>
    /// dir becomes the player's facing direction after the launch; sectionNum is written to
    /// SectionUnload.section during the transition.
    /// </summary>
    [SerializeField] private int sectionNum, dir = 1;
    [SerializeField] private Vector2 moveTo;
    [SerializeField] private float camHeightAfterTransition;

    [SerializeField] private string loadSection;
    // Background height.
    [SerializeField] private float backgroundHeight;

    private bool used;
    private Player player;

    private void Start()
    {
        player = Player.instance;
    }

    private IEnumerator TransitionToNewArea()
    {
        Transitions.DoTransition().SetStyle(TransitionStyle.BottomToTop, TransitionStyle.TopToBottom).SetWaitTime(0.5f).SetDuration(0.6f);
        yield return new WaitUntil(() => Transitions.ScreenCovered);

        // Load level chunk.
        LevelTileChunkManager.instance.SetChunk(loadSection);

        // Simulate landing.
        string tempTag = player.tag;
        // The tag is cleared while the player is moved, so triggers that look for the Player tag,
        // such as this one, ignore the player; it is restored when the launch starts.
        player.tag = "Untagged";
        player.freezePlayer = false;
        player.rb.position = moveTo;
        player.PositionPlayerOnGround(true);
        CameraController.instance.ResetCameraToPlayerPosition(false, true);
        // The camera snaps to the landing spot and then stays frozen, so it does not follow the
        // player from 15 units below; it is re-enabled at the top of the rise.
        CameraController.instance.camMovementEnabled = false;

        // Move Background.
        if (Mathf.Abs(backgroundHeight) > 0f)
            BackgroundMain.instance.SetHeight(backgroundHeight, true);
        yield return new WaitForSeconds(0.1f);
        // Set after a short wait while the screen is still covered; SectionUnload reads it in
        // Awake to choose which enemy group stays active.
        SectionUnload.section = sectionNum;

        yield return new WaitUntil(() => !Transitions.ScreenCovered);

        player.forceBounceVelocity = true;

        player.anim.SetBool("Jumping", true);
        player.anim.Play("Jump");
        // Starting 15 units below moveTo makes the launch carry the player up into view.
        player.rb.position = moveTo - new Vector2(0f, 15f);
        player.faceDirection = dir;
        player.velocity.y = yVelocityAfterTransition;
        player.tag = tempTag;
        player.invincible = false;
        
        yield return new WaitUntil(() => player.velocity.y <= 0);
        PlayerInput.instance.EnableInput();
        CameraController.instance.camMovementEnabled = true;
        // The coroutine ends only on ground contact; input and camera were already restored at the
        // top of the arc.
        yield return new WaitUntil(() => player.controller.collisions.below);
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Player") && !used)
        {
            used = true;
            PlayerInput.instance.DisableInput(Vector2.zero);
            player.freezePlayer = true;
            player.invincible = true;
            StartCoroutine(TransitionToNewArea());
        }
    }

    private void OnDrawGizmos()
    {
        float length = 0.3f;
        Gizmos.color = Color.red;
        Gizmos.DrawLine(moveTo - Vector2.up * length, moveTo + Vector2.up * length);
        Gizmos.DrawLine(moveTo - Vector2.left * length, moveTo + Vector2.left * length);
    }
}
