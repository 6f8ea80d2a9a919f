/*
 * Handles ladder-style climbing. CheckClimb tests for the Climbable layer in a narrow span above
 * the player and starts a climb on upward input, or on any vertical input while airborne. While
 * climbing, it drives velocity directly from input and stops at the top. StopClimb ends the climb.
 * climbTime records the start so ground contact in the first 0.05 s does not end the climb at
 * once.
 */
using UnityEngine;

public class PlayerClimb : MonoBehaviour {
    private float climbTime;
    private bool canClimb;
    private float climbSpeed = 5;
    private LayerMask climbLayer;

    private Player player;

    private void Start () {
        player = this.GetComponent<Player> ();
        climbLayer = LayerMask.GetMask ("Climbable");
    }

    /// <summary>
    /// A Fall animation plays only if a climb was running and the player is off the ground. The
    /// flags are cleared in every case.
    /// </summary>
    public void StopClimb () {
        if (player.climbing) {
            AudioManager.instance.StopSound (SoundEffects.Player, "Climb");
            if (!player.controller.collisions.below && !player.AntiGravityFloor ()) {
                player.anim.Play ("Fall");
                player.anim.SetBool ("Falling", true);
            }
        }
        player.climbing = false;
        canClimb = false;
        if (!player.controller.collisions.below) player.AntiGravityFloor ();
    }

    public void CheckClimb () {
        // After jumping off a climb, regrabbing is blocked until vertical input returns to zero or
        // below.
        if (player.jumpedFromClimb && player.directionalInput.y <= 0) {
            player.jumpedFromClimb = false;
            player.anim.SetBool ("Climbing", false);
            return;
        }
        if (player.directionalInput.y > 0 || player.climbing) {
            // Both points share one height, so the overlap test checks a 0.3-wide horizontal span
            // 0.15 above the position. A slam always fails it.
            Vector2 center = new Vector2 (transform.position.x - 0.15f, transform.position.y + 0.15f);
            Vector2 center2 = new Vector2 (transform.position.x + 0.15f, transform.position.y + 0.15f);
            canClimb = Physics2D.OverlapArea (center, center2, climbLayer) && !player.slamming;
            var climbStill = player.anim.GetBool ("ClimbStill");
            if (player.directionalInput.y > 0 || (Mathf.Abs (player.directionalInput.y) > 0f && !player.controller.collisions.below)) {
                if (canClimb && !player.climbing && !player.jumpedFromClimb) {
                    // Starting a climb stops sprinting, sliding, crawling and abilities, and
                    // restores dash and ability charges.
                    player.StopAbilities ();
                    player.climbing = true;
                    player.canDash = true;
                    player.anim.SetBool ("Jumping", false);
                    player.anim.Play ("Climb");
                    climbTime = Time.time;
                    player.StopSprint (true);
                    player.StopSlideKick (false);
                    player.main["StopCrawl"] ();
                    player.CancelAbilities ();
                    player.ResetAbilities ();
                    player.RechargeAbilities ();
                }
            }
            // While idle on the climbable, the Climb clip restarts at 49% every frame, holding it
            // on one pose.
            if (climbStill && player.climbing) player.anim.Play ("Climb", 0, 0.49f);

            if (player.climbing) {
                player.velocity.y = climbSpeed * player.directionalInput.y;
                player.velocity.x = climbSpeed * player.directionalInput.x;
                // A wider 1-unit span 0.75 above the position finds the top. With nothing
                // climbable there, upward speed is zeroed so the player cannot climb past it, but
                // can still move down or sideways.
                center = new Vector2 (transform.position.x - 0.5f, transform.position.y + 0.75f);
                center2 = new Vector2 (transform.position.x + 0.5f, transform.position.y + 0.75f);
                if (!Physics2D.OverlapArea (center, center2, climbLayer) && player.velocity.y > 0)
                    player.velocity.y = 0;
                // Input below 0.1 on both axes counts as idle, which silences the climb sound.
                if (Mathf.Abs (player.directionalInput.y) < 0.1f && Mathf.Abs (player.directionalInput.x) < 0.1f) {
                    player.anim.SetBool ("ClimbStill", true);
                    AudioManager.instance.StopSound (SoundEffects.Player, "Climb");
                } else {
                    AudioManager.instance.PlaySound (SoundEffects.Player, "Climb", true);
                    player.anim.SetBool ("ClimbStill", false);
                }
                CameraController.instance.SetY(false);
            }
            // Standing on the ground ends a climb only 0.05 s after it started. A climb begun from
            // the floor at 10.00 survives a grounded check at 10.03 but not one at 10.06.
            if (!canClimb || (player.controller.collisions.below && Time.time - climbTime > 0.05f))
                StopClimb ();
            player.anim.SetBool ("Climbing", player.climbing);
            if (player.anim.GetBool ("ClimbStill") && !player.climbing && Time.time - climbTime > 0.05f)
                player.anim.SetBool ("ClimbStill", false);
        }
    }
}
