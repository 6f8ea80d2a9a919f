using UnityEngine;

public class PlayerJump : MonoBehaviour
{
    private Player player;

    void Start()
    {
         player = GetComponent<Player>();
    }


    void SetupLongJump()
    {
        player.jumped = true;
        player.longJumping = true;
        player.sliding = false;

        AudioManager.instance.PlaySound(SoundEffects.Player, "Jump");
        player.StopSlideKick(false);

        player.spriteContainer.transform.localRotation = Quaternion.Euler(0, 0, 0);

        player.anim.SetBool("LongJumping", true);
        player.anim.SetBool("Sliding", false);
        player.anim.Play("LongJump");

        player.directionalInput.x = player.faceDirection;
        player.inputXOnLongJump = player.faceDirection;
    }

    void SetLongJumpCollision()
    {
        player.regularCollision.size = player.colliderSize - new Vector2(0, 0.4f);
        player.regularCollision.offset = player.colliderOffset - new Vector2(0, 0.2f);

        player.slideCollisionTrigger.enabled = false;
    }

    void LongJump()
    {
        if (!player.CrawlRaycast() && !player.airKicking && player.playerCrawl.CanGetUp())
        {
            // Calculate the required longjump speed
            float additionalVelocity = Mathf.Abs(player.velocity.x) - (Mathf.Abs(player.velocity.y) * 0.1f);
            float maxValue = (player.sliding) ? player.longJumpSpeed * 1.42f : Mathf.Infinity;
            float boostedVelX = Mathf.Clamp(additionalVelocity, player.longJumpSpeed, maxValue);

            player.velocity.x = boostedVelX * player.faceDirection;
            player.moveSpeed = boostedVelX;

            SetupLongJump();
            SetLongJumpCollision();

            if (player.abilityAfterSlam)
                player.velocity.y = player.maxJumpVelocity * player.gravityDirection / 1.025f;
            else player.velocity.y = player.maxJumpVelocity * player.gravityDirection / 1.12f;


            player.controller.CalculateRaySpacing();

            /* Climb wedges speed stuff */

            // If you are climbing a slope and are not on a max angle, don't have the players parabolic arc suddenly lowering at max height, just
            // add the moveSpeed variable during longjumping. This will decay as an actual amount.
            if (player.controller.collisions.climbingSlope && !player.controller.collisions.slidingDownMaxSlope)
            {
                player.velocity.x = player.moveSpeed * player.faceDirection;
                player.jumpedOnSlope = true;
            }
        }
    }

    public void UpdateLongJump()
    {
        // Cancels longjump movespeed when the player turns around in the air
        if (player.longJumping && player.inputXOnLongJump != player.faceDirection)
        {
            player.inputXOnLongJump = 0;

            if (player.moveSpeed > player.sprintSpeed)
                player.moveSpeed = player.sprintSpeed;
        }
    }

    public void StopLongJump()
    {
        player.longJumping = false;
        player.anim.SetBool("LongJumping", false);
    }

    //fall through platform code
    bool CanFallThrough(RaycastHit2D hit)
    {
        if (!hit) return true;

        if (hit && !hit.transform.CompareTag("One-sided"))
            return false;

        if (hit && hit.transform.CompareTag("One-sided"))
            return true;

        return false;
    }


    void FallThroughPlatforms()
    {
        // Update Raycast positions to take into account new collider size
        player.controller.UpdateRaycastOrigins();

        Vector2 extents = player.regularCollision.bounds.extents;

        // Temporarily store raycast origin values
        Vector2 rayOriginL = player.rb.position - new Vector2(-extents.x + 0.015f, extents.y);
        Vector2 rayOriginR = player.rb.position - new Vector2(extents.x - 0.015f, extents.y);

        // Send out our rays to detect a sprite in both locations.
        RaycastHit2D rcLeft = Physics2D.Raycast(rayOriginL, Vector2.down, 1f, player.controller.collisionMask);
        RaycastHit2D rcRight = Physics2D.Raycast(rayOriginR, Vector2.down, 1f, player.controller.collisionMask);

        // Move the player down slightly to avoid a constant trigger staying
        if(CanFallThrough(rcLeft) && CanFallThrough(rcRight))
            player.rb.position -= Vector2.up * 0.1f;

    }

    public bool CheckCanJump()
    {
        player.controller.UpdateRaycastOrigins();

        Vector2 upDirection = (!player.antiGravity) ? Vector2.up : Vector2.down;

        Vector2 rayOriginL = player.controller.raycastOrigins.topLeft;
        Vector2 rayOriginR = player.controller.raycastOrigins.topRight;

        RaycastHit2D rcLeft = Physics2D.Raycast(rayOriginL, upDirection, 0.015f, player.controller.collisionMask);
        RaycastHit2D rcRight = Physics2D.Raycast(rayOriginR, upDirection, 0.015f, player.controller.collisionMask);

        // Check if either raycast has hit something.
        if (!rcLeft && !rcRight)
        {
            return true;
        }

        return false;
    }

    public bool CheckAirKickCollision()
    {
        float deflectorDist = player.airKickHitbox.size.y + 0.015f;

        player.controller.UpdateRaycastOrigins();

        Vector2 extents = player.slideCollisionTrigger.bounds.extents;

        // Temporarily store raycast origin values
        Vector2 rayOriginL = player.rb.position - new Vector2(-extents.x + 0.015f, extents.y);
        Vector2 rayOriginR = player.rb.position - new Vector2(extents.x - 0.015f, extents.y);

        // Send out our rays to detect a sprite in both locations.
        RaycastHit2D rcLeft = Physics2D.Raycast(rayOriginL, Vector2.up, deflectorDist, player.controller.collisionMask);
        if(rcLeft && !rcLeft.transform.CompareTag("One-sided"))
            return true;
        RaycastHit2D rcRight = Physics2D.Raycast(rayOriginR, Vector2.up, deflectorDist, player.controller.collisionMask);
        if(rcRight && !rcRight.transform.CompareTag("One-sided"))
            return true;

        return false;
    }

    public void Jump()
    {
        if (player.slamming && !player.justLandedFromSlam) return;
        if (player.dead || player.physicsDisabled) return;
        if (Time.timeScale <= CharacterSwapUI.slowmoTimescale) return;    // Stops the player from jumping in charswap menu
        if (player.controller.collisions.above && player.swimming) return;  // Stop the player from double jumping when swimming
        if(player.parasolStabbing) return; // Stops the player from jumping while stabbing with the parasol

        // To mimic neo & co, you need to be able to double jump on a nontriggering pit!
        // Only double jump when you are above the jump grace timer
        if (!player.controller.collisions.below && !player.AntiGravityFloor() && Player.currentCharacter == (int)Character.Cardinal && !player.climbing && !player.onHook)
        {
            if (player.fallTime > player.timeBeforeFalling || (player.swimming && !player.ironOyster))
            {
                // Stops a rare bug where the player will keep flying up a slope that's basically impossible to stand on
                if (!player.controller.collisions.slidingDownMaxSlope)
                {
                    player.abilities.TriggerAbility();
                    return;
                }
            }
        }


        // Neo & Co Ability 2
        if (Player.currentCharacter == (int)Character.Azura && !player.sliding && !player.controller.collisions.below && !player.AntiGravityFloor() && !player.onHook && player.fallTime > player.timeBeforeFalling && !player.climbing && !player.controller.collisions.slidingDownMaxSlope)
        {
            player.abilities.TriggerAbility();
            return;
        }

        // Fluffy's ability doesn't work in the water without ironOyster
        if (player.swimming && !player.swimSurfaced && !player.ironOyster) return;

        // Wall jumping
        // cant use wallSliding as that invokes triggerSecondAbility, causing infinite loop -> stack overload
        if (!player.swimming || (player.swimming && player.ironOyster) )
        {
            if (player.wallSliding)
            {
                player.abilities.TriggerSecondAbility();
                return;
            }

            // Drop down from a one way platform when crawling
            if (player.crawling)
            {
                FallThroughPlatforms();
                return;
            }
        }

        // Rest of jumping
        if (((player.controller.collisions.below || player.AntiGravityFloor() || player.fallTime <= player.timeBeforeFalling || player.controller.collisions.slidingDownMaxSlope) && !player.crawling) || (player.climbing || player.onHook || (player.swimSurfaced && player.swimming)))
        {
            // Swimming with water logic
            if (player.swimming && player.ironOyster)
                if (!player.controller.collisions.below || player.fallTime > player.timeBeforeFalling)
                    return;

            // Ensure the player can jump, so there is no surface above
            if (!CheckCanJump() || player.CrawlRaycast()) return;

            if (!player.antiGravity)
                player.controller.collisions.below = false;
            else player.controller.collisions.above = false;
            player.fallTime = player.timeBeforeFalling;


            // Longjumping jump
            if (player.sliding)
            {
                LongJump();
                return;
            }
            // Slope jumping
            else if (player.controller.collisions.slidingDownMaxSlope)
            {
                player.anim.SetBool("Jumping", true);

                AudioManager.instance.PlaySound(SoundEffects.Player, "Jump");
                player.velocity.y = player.maxJumpVelocity * player.controller.collisions.slopeNormal.y;
                player.velocity.x = player.maxJumpVelocity * player.controller.collisions.slopeNormal.x;
            }

            // Air kicking is handled by the air kick script
            else if (!player.airKicking)
            {
                player.anim.SetBool("Jumping", true);
                player.anim.Play("Jump");
                AudioManager.instance.PlaySound(SoundEffects.Player, "Jump");

                // Normal jumping with wall jump handling
                if (player.climbing)
                {
                    player.anim.SetBool("Climbing", false);
                    player.jumpedFromClimb = true;
                    player.climbing = false;
                    player.jumped = true; // Lets wall jumps work
                    player.anim.SetBool("ClimbStill", false);
                    AudioManager.instance.StopSound(SoundEffects.Player, "Climb");
                }

                if(player.justLandedFromSlam)
                {
                    player.bananaAbilities.ResetStomp();

                    player.forceBounceVelocity = true;
                    player.abilityAfterSlam = true;
                    player.jumped = true;
                    player.slamming = false;
                    player.velocity.y = (player.maxJumpVelocity + 4) * player.gravityDirection;
                    player.anim.Play("SlamJump");
                }
                else
                {
                    if(player.onHook)
                        player.extraJumpHeight = 2.0f;

                    player.jumped = true;

                    // Apply a water logic jump height
                    if (player.ironOyster && !player.swimming)
                        player.velocity.y = (player.maxJumpVelocity * 1.1f + player.extraJumpHeight) * player.gravityDirection;
                    else
                        player.velocity.y = (player.maxJumpVelocity + player.extraJumpHeight) * player.gravityDirection;
                }
                
                // Run squash n stretch on the player
                SpriteSquishing.JumpSquish(player.spriteContainer, 0.2f, 1.0f);

                player.spriteMethods.timerIdle = 0;

                if (player.swimming && !player.ironOyster)
                    player.swimming = false;

                // Climb wedges speed stuff
                // If you are climbing a slope and are not on a max angle, don't have the players parabolic arc suddenly lowering at max height, just
                // add the moveSpeed variable during jumping. This will decay as an actual amount.
                if (player.controller.collisions.climbingSlope && !player.controller.collisions.slidingDownMaxSlope)
                {
                    float targetVelocityX = player.moveSpeed * player.moveDirection;

                    player.velocity.x = Mathf.SmoothDamp(player.velocity.x, targetVelocityX, ref player.velocityXSmoothing, (player.controller.collisions.below) ? player.accelerationTimeGrounded : player.accelerationTimeAirborne);
                    player.jumpedOnSlope = true;
                }

                if(player.onHook)
                {
                    player.onHook = false;
                    player.anim.SetBool("HookHanging", false);

                    if(player.directionalInput.x != 0)
                    {
                        player.main["Sprint"]();
                        player.moveSpeed = player.sprintSpeed;
                        PlayerInput.instance.sprinting = true;
                        player.velocity.x = player.sprintSpeed * player.faceDirection;
                    }
                }
            }
        }
    }

    public void CancelJump()
    {
        if (player.jumped || player.doubleJumped)
        {
            // Players cannot cancel jump when super bounce is active
            if (!player.forceBounceVelocity)
            {
                if (player.velocity.y > player.minJumpVelocity && !player.antiGravity || player.velocity.y < -player.minJumpVelocity && player.antiGravity && !player.forceBounceVelocity)
                {
                    // This is for when you have the parasol bubblejet in the air!
                    if (player.doOverwriteParasolBounce && player.velocity.y > (player.minJumpVelocity + 5) * player.gravityMultiplier)
                    {
                        player.velocity.y = (player.minJumpVelocity + 5) * player.gravityMultiplier;
                        return;
                    }

                    if(!player.doOverwriteParasolBounce)
                        player.velocity.y = (player.antiGravity) ? -player.minJumpVelocity : player.minJumpVelocity;
                }
            }
        }
    }
}
