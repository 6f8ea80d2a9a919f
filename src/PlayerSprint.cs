/*
 * Sprint ramps moveSpeed up to sprintSpeed while the player moves freely, sets the sprint flags
 * and animation, and emits smoke at intervals. Each LateUpdate decides whether to stop sprinting
 * and feeds the walk or sprint animation speed. StopSprint lowers moveSpeed back toward
 * defaultSpeed.
 */
using UnityEngine;

public class PlayerSprint : MonoBehaviour
{
    Player player;

    float timeWalked;
    float sprintEmitTime;
    bool stoodStill;
    int sprintDir;

    void Start()
    {
        player = GetComponent<Player>();
        sprintDir = (int)player.faceDirection;
    }

    public void Sprint()
    {
        if (!player.controller.collisions.right && !player.controller.collisions.left && !player.sliding && Mathf.Abs(player.velocity.x) > 0.25f && !player.longJumping && !player.crawling && !player.dead && (!player.swimming || player.ironOyster))
        {
            if (player.controller.collisions.below || player.AntiGravityFloor())
            {
                // The lower clamp bound is moveSpeed itself, so this call never lowers it. On the
                // ground it gains 15 per second, so 10 becomes 10.3 over a 0.02 s frame.
                player.moveSpeed = Mathf.Clamp(player.moveSpeed + Time.deltaTime * 15, player.moveSpeed, player.sprintSpeed);
            }
            else if (player.parasolStabbing)
            {
                player.moveSpeed = Mathf.Clamp(player.moveSpeed + Time.deltaTime * 5, player.moveSpeed, player.sprintSpeed);
            }
            if (player.moveSpeed >= player.sprintSpeed)
            {
                player.anim.SetBool("Sprinting", true);
                player.sprinting = true;
                // Smoke is emitted at most once every 0.1 / gravityMultiplier seconds, which is
                // every 0.05 s at a multiplier of 2.
                if ((player.controller.collisions.below || player.AntiGravityFloor()) && Time.time - sprintEmitTime > 0.1f / player.gravityMultiplier && !CharacterSwapUI.slowmo && player.directionalInput.x != 0)
                {
                    sprintEmitTime = Time.time;
                    player.sprintSmoke.Emit(1);
                }
                else if (CharacterSwapUI.slowmo)
                {
                    AudioManager.instance.StopSound(SoundEffects.Player, "Sprint");
                }
                else if (player.directionalInput.x == 0)
                {
                    AudioManager.instance.StopSound(SoundEffects.Player, "Sprint");
                    player.anim.SetBool("Sprinting", false);
                }
            }
            // extraJumpHeight grows with the moveSpeed to sprintSpeed ratio, reaching 2 at full
            // sprint.
            player.extraJumpHeight = player.moveSpeed / player.sprintSpeed * 2;
            sprintDir = (int)Mathf.Sign(player.velocity.x);
            stoodStill = false;
        }
    }

    public void StopSprint(bool force = false)
    {
        // Long jumping and crawling keep sprint state unless force is set.
        if ((!player.longJumping && !player.crawling) || force)
        {
            player.extraJumpHeight = 0f;
            player.sprinting = false;
            player.anim.SetBool("Sprinting", false);
            AudioManager.instance.StopSound(SoundEffects.Player, "Sprint");
            // moveSpeed drops 25 per second but never below defaultSpeed.
            player.moveSpeed = Mathf.Clamp(player.moveSpeed - Time.deltaTime * 25, player.defaultSpeed, player.sprintSpeed);
        }
    }

    private void LateUpdate()
    {
        float absVelocityX = Mathf.Abs(player.velocity.x);

        // Counts as standing still when slow with no horizontal input, or whenever sprint input is
        // not held.
        if ((absVelocityX <= player.defaultSpeed + 5 && player.directionalInput.x == 0) || !PlayerInput.instance.CheckSprintInput(true))
        {
            stoodStill = true;
        }
        else
        {
            stoodStill = false;
        }

        if (stoodStill || player.controller.collisions.right || player.controller.collisions.left)
        {
            StopSprint();
        }
        else if (player.gliding && player.faceDirection != sprintDir)
        {
            StopSprint();
        }

        // The multiplier is at least 1. With defaultSpeed 8 and a speed of 16 it is 1.5, so
        // WalkSpeed becomes 16 * 1.5 / 8 = 3.
        float multiplier = Mathf.Clamp(absVelocityX / player.defaultSpeed * 0.75f, 1, float.PositiveInfinity);
        if (!player.sprinting)
        {
            player.anim.SetFloat("WalkSpeed", absVelocityX * multiplier / player.defaultSpeed);
        }
        else
        {
            // The sprint animation rate is the speed ratio clamped to 1 through 3, boosted by 1.3
            // above 1.015, so a ratio of 1.2 gives 1.56.
            float finalSpeed = Mathf.Clamp(absVelocityX / player.sprintSpeed, 1, 3);
            if (finalSpeed > 1.015f)
            {
                finalSpeed *= 1.3f;
            }
            player.anim.SetFloat("SprintSpeed", finalSpeed);
        }
    }
}
