/*
 * Handles the slide kick: DoSlideKick either fires an airborne ability for some characters or
 * starts a ground slide by setting player.sliding, slideDir and the starting currentSlideSpeed,
 * then swaps in the slide collider. SlideKickSlope advances the slide by one frame each time it is
 * called. It changes speed by slope and friction, drives the particles and smoke, writes
 * player.velocity, and ends the slide through StopSlideKick. StopSlideKick restores the normal
 * collider or falls back to crawling when there is no room to stand. Update stops the smoke
 * whenever the player is no longer sliding. All state lives on the shared Player component, apart
 * from slideDir and the cached base values.
 */
using UnityEngine;
using MEC;
using DG.Tweening;

public class PlayerSlideKick : MonoBehaviour
{
    [SerializeField] private ParticleSystem rockParticle = null;
    [SerializeField] private ParticleSystem dirtParticle = null;
    [SerializeField] private ParticleSystem slideSmoke = null;
    /// <summary>
    /// Records that the rock and dirt particles were started, so turning them off stops the
    /// emitters only once per start.
    /// </summary>
    [HideInInspector] public bool rockParticlesEnabled = false;

    /// <summary>
    /// Base slide speed is sprintSpeed times this value; a sprintSpeed of 10 gives a slide speed of
    /// 15.
    /// </summary>
    float slideSpeedMultiplier = 1.5f;

    Player player;
    /// <summary>
    /// faceDirection cast to int when the slide starts; it mirrors the particle placement and sets
    /// the sign of the slope adjustments.
    /// </summary>
    int slideDir;
    float rockParticleRot;
    float slideSpeed;


    void Start()
    {
        player = GetComponent<Player>();
        // Caches the authored Y rotation so mirroring always multiplies the original angle, not an
        // already mirrored one.
        rockParticleRot = rockParticle.transform.localRotation.eulerAngles.y;
        // Computed once here, so a later change to sprintSpeed does not change the slide speed.
        slideSpeed = player.sprintSpeed * slideSpeedMultiplier;
    }

    public void SetBananaSlideKickParticles(bool enabled)
    {
        if(enabled)
        {
            Vector2 rockParticlePos = rockParticle.transform.localPosition;
            Vector3 rockParticleEulerAngles = rockParticle.transform.localRotation.eulerAngles;
            // Takes the absolute x and multiplies it by slideDir, which puts the emitter on the
            // slide side whatever side it was on before; x = -0.5 with slideDir 1 becomes 0.5.
            // Reading into a Vector2 drops z, which is written as 0.
            rockParticle.transform.localPosition = new Vector3(Mathf.Abs(rockParticlePos.x) * slideDir, rockParticlePos.y, 0);
            // The Y angle becomes the cached base times slideDir, so a leftward slide negates it.
            rockParticle.transform.localRotation = Quaternion.Euler(rockParticleEulerAngles.x, rockParticleRot * slideDir, rockParticleEulerAngles.z);
            rockParticle.Play();
            dirtParticle.Play();
            rockParticlesEnabled = true;
        }
        else
        {
            if(rockParticlesEnabled)
            {
                rockParticlesEnabled = false;
                rockParticle.Stop();
                dirtParticle.Stop();
            }
        }
    }

    /// <summary>
    /// Casts 0.7 units along faceDirection from 0.26 below the body centre and returns the hit only
    /// when it is not tagged Destructibles. Returns null when nothing is hit, so destructible
    /// objects never block or end a slide.
    /// </summary>
    public RaycastHit2D? SlideRaycast()
    {
        RaycastHit2D forwardFeet = Physics2D.Raycast(new Vector2(player.rb.position.x, player.rb.position.y - 0.26f), Vector2.right * player.faceDirection, 0.7f, player.collisionLayer);
        if((forwardFeet && forwardFeet.transform.CompareTag("Destructibles")) || !forwardFeet)
        {
            return null;
        }
        return forwardFeet;
    }



    public void SlideKickSlope()
    {
        if (player.controller.collisions.descendingSlope && player.controller.collisions.slopeAngle > 0)
        {
            // Going downhill adds slopeAngle per second in the slide direction; a 30 degree slope
            // over a 0.02 s frame adds 0.6.
            player.currentSlideSpeed += player.controller.collisions.slopeAngle * Time.deltaTime * slideDir;
            // Downhill speed is capped at 3.25 times defaultSpeed unless the slide came out of a
            // slam.
            if(!player.abilityAfterSlam && Mathf.Abs(player.currentSlideSpeed) > player.defaultSpeed * 3.25f)
            {
                player.currentSlideSpeed = player.defaultSpeed * 3.25f * Mathf.Sign(player.currentSlideSpeed);
            }
            // Tilts the sprite to match the slope, and gravityDirection flips the tilt under
            // reversed gravity.
            player.spriteContainer.transform.localRotation = Quaternion.Euler(0, 0, (player.controller.collisions.slopeAngle * -slideDir) * player.gravityDirection);
        }
        else if (player.controller.collisions.climbingSlope && player.controller.collisions.slopeAngle > 0)
        {
            // Going uphill removes three quarters of slopeAngle per second.
            player.currentSlideSpeed -= player.controller.collisions.slopeAngle * Time.deltaTime * slideDir * 0.75f;    
            // If uphill braking would reverse the slide, the speed is clamped to 0, which then
            // ends the slide at the stop check below.
            if(Mathf.Sign(player.currentSlideSpeed) != slideDir)
            {
                player.currentSlideSpeed = 0;
            }
            player.spriteContainer.transform.localRotation = Quaternion.Euler(0, 0, (player.controller.collisions.slopeAngle * slideDir) * player.gravityDirection);
        }
        else
        {
            // On flat ground or in the air, friction removes 20 units per second toward zero.
            player.currentSlideSpeed -= Mathf.Sign(player.currentSlideSpeed) * Time.deltaTime * 20;
        }
        // After a slam kick, any speed above the base slide speed bleeds off an extra 80 units per
        // second.
        if (Mathf.Abs(player.currentSlideSpeed) > slideSpeed && player.abilityAfterSlam)
        {
            player.currentSlideSpeed -= Mathf.Sign(player.currentSlideSpeed) * Time.deltaTime * 80;
        }

        // Once the slide is slow (under 5.25, or under 1.5 with ironOyster), holding a direction
        // without slide input turns it into a sprint. The early return skips the velocity writes
        // below.
        if ((Mathf.Abs(player.currentSlideSpeed) < 5.25f && !player.ironOyster) || (Mathf.Abs(player.currentSlideSpeed) < 1.5f && player.ironOyster))
        {
            if (player.directionalInput.x != 0 && !PlayerInput.instance.CheckSlideInput(false) && !player.crawling)
            {
                PlayerInput.instance.sprinting = true;
                player.moveSpeed = player.sprintSpeed;
                player.main["Sprint"].Invoke();
                StopSlideKick();
                return;
            }
        }
        // The rock and dirt particles stop at 12 or below, and the smoke stops at 7 or below and
        // plays above it.
        if (Mathf.Abs(player.currentSlideSpeed) <= 12)
        {
            SetBananaSlideKickParticles(false);
        }
        if (Mathf.Abs(player.currentSlideSpeed) <= 7)
        {
            if (slideSmoke.isPlaying)
            {
                slideSmoke.Stop();
            }
        }
        else if (Mathf.Abs(player.currentSlideSpeed) > 7 && !slideSmoke.isPlaying)
        {
            slideSmoke.Play();
        }

        if (player.controller.collisions.slopeAngle == 0)
        {
            player.spriteContainer.transform.localRotation = Quaternion.Euler(0, 0, 0);
        }
        player.velocity.x = player.currentSlideSpeed;
        if (player.controller.collisions.below)
        {
            // While grounded, a constant push of 10 toward the floor is applied in the current
            // gravity direction.
            player.velocity.y = -10 * player.gravityDirection;
        }

        
        // The slide ends when the player is nearly stopped, has been airborne longer than
        // timeBeforeFalling, or SlideRaycast finds a blocking hit ahead.
        if(Mathf.Abs(player.currentSlideSpeed) <= 0.25f || (!player.controller.collisions.below && player.fallTime > player.timeBeforeFalling) || SlideRaycast() != null)
        {
            // Horizontal velocity is zeroed on stopping only when standing on a floor, either the
            // normal floor or the anti-gravity floor.
            StopSlideKick((player.controller.collisions.below && !player.antiGravity) || (player.antiGravity && player.AntiGravityFloor()));
            float targetVelocityX = slideDir * player.moveSpeed;
            // After stopping, velocity eases toward walking speed in the slide direction and is
            // zeroed against a wall.
            player.velocity.x = Mathf.SmoothDamp(player.velocity.x, targetVelocityX, ref player.velocityXSmoothing, (player.controller.collisions.below) ? player.accelerationTimeGrounded : player.accelerationTimeAirborne);
            player.velocity.x = (!player.controller.collisions.left && !player.controller.collisions.right) ? player.velocity.x : 0;
        }

    }

    /// <summary>
    /// Puts back the standing collider and disables the slide trigger. The controller then
    /// recomputes its ray spacing and origins so its rays match the new size; SetKickCollision
    /// mirrors this.
    /// </summary>
    public void ResetKickCollision()
    {
        player.regularCollision.size = player.colliderSize;
        player.regularCollision.offset = player.colliderOffset;
        player.slideCollisionTrigger.enabled = false;

        player.controller.CalculateRaySpacing();
        player.controller.UpdateRaycastOrigins();
    }

    public void SetKickCollision()
    {
        player.regularCollision.size = player.slideCollisionCollider.size;
        player.regularCollision.offset = player.slideCollisionCollider.offset;
        player.slideCollisionTrigger.enabled = true;

        player.controller.CalculateRaySpacing();
        player.controller.UpdateRaycastOrigins();
    }

    /// <summary>
    /// Only when grounded, squashes the sprite to 1.4 by 0.4 and lowers it by 0.6, then tweens it
    /// back over 0.1 s with DOTween.
    /// </summary>
    void SquishSpriteOnSlideEnded()
    {
        if (player.controller.collisions.below)
        {
            player.sprite.transform.localScale = new Vector3(1.4f, 0.4f, 1f);
            player.sprite.transform.localPosition = new Vector2(0, -0.6f);
            player.sprite.transform.DOScale(Vector3.one, 0.1f);
            player.sprite.transform.DOLocalMoveY(0, 0.1f);
        }
    }

    /// <summary>
    /// The sliding guard makes repeat calls do nothing. When CanGetUp fails, the slide collider
    /// stays in place and the Crawl action takes over.
    /// </summary>
    public void StopSlideKick(bool resetVelocity = false)
    {
        if (player.sliding)
        {
            player.spriteContainer.transform.localRotation = Quaternion.Euler(0, 0, 0);
            player.sliding = false;
            player.anim.SetBool("Sliding", false);
            if (resetVelocity)
            {
                player.velocity.x = 0;
            }
            if (player.CanGetUp())
            {
                ResetKickCollision();
                SquishSpriteOnSlideEnded();
            }
            else
            {
                player.main["Crawl"].Invoke();
            }
        }
    }

    /// <summary>
    /// A slide may start during a slam only for Banana, and only right after landing from it.
    /// </summary>
    private bool CanSlamKick => (Player.currentCharacter == (int)Character.Banana && player.justLandedFromSlam);

    /// <summary>
    /// While in the air, the character-specific abilities take priority. Otherwise a slide can
    /// start only when timeScale is above the swap slow-motion scale and the player is facing a
    /// direction.
    /// </summary>
    public void DoSlideKick()
    {
        if (player.debugEnabled)
            return;

        if (!player.controller.collisions.below && !player.AntiGravityFloor() && Player.currentCharacter == (int)Character.Banana)
        {
            player.abilities.TriggerAbility();
        }
        else if (!player.controller.collisions.below && !player.AntiGravityFloor() && Player.currentCharacter == (int)Character.Cardinal && !player.sliding)
        {
            player.abilities.TriggerSecondAbility();
        }
        else if(!player.controller.collisions.below && !player.AntiGravityFloor() && Player.currentCharacter == (int)Character.Azura)
        {
            player.abilities.TriggerSecondAbility();
        }
        else if(Time.timeScale > CharacterSwapUI.slowmoTimescale)
        {
            if (Mathf.Abs(player.faceDirection) > 0 && !player.sliding)
            {
                // To start, the player must be on a floor and not slamming unless CanSlamKick
                // holds, must be alive, and must be out of water unless ironOyster. They also must
                // not be sliding down a too-steep slope and must have no blocking hit ahead.
                if ((player.controller.collisions.below || player.AntiGravityFloor()) && (!player.slamming || CanSlamKick) && !player.dead && (!player.swimming || (player.swimming && player.ironOyster)) && !player.controller.collisions.slidingDownMaxSlope && SlideRaycast() == null)
                {
                    player.sliding = true;
                    slideDir = (int)player.faceDirection;
                    // A local copy keeps the slam bonus from changing the cached base speed.
                    float slideSpeed = this.slideSpeed;

                    if (player.justLandedFromSlam) //banana airkick
                    {
                        // The slam bonus adds 16, so a base of 15 starts the slide at 31. The slam
                        // flags are then cleared, and abilityAfterSlam lifts the downhill cap.
                        slideSpeed += 16;
                        player.justLandedFromSlam = false;
                        player.abilityAfterSlam = true;
                        player.slamming = false;
                        player.bananaAbilities.ResetStomp();
                        SetBananaSlideKickParticles(true);
                    }
                    slideSmoke.Play();
                    if (player.crawling)
                    {
                        player.main["StopCrawl"].Invoke();
                    }
                    SetKickCollision();
                    // Flip follows facing multiplied by gravity direction, so the sprite faces
                    // correctly when upside down.
                    player.sprite.flipX = (player.faceDirection * player.gravityDirection) < 0;
                    AudioManager.instance.PlaySound(SoundEffects.Player, "SlideKick");
                    player.anim.SetBool("Sliding", true);
                    if (player.airKickLandTimer <= 0.05 && PlayerInput.instance.CheckSlideInput(true))
                    {
                        // Within 0.05 s of an air kick landing, with slide input held, the Slide
                        // clip starts at normalized time 1 instead of from the start.
                        player.anim.Play("Slide", -1, 1);
                    }
                    else
                    {
                        player.anim.Play("Slide");
                    }
                    // The sign of the starting speed comes from faceDirection.
                    player.currentSlideSpeed = slideSpeed * player.faceDirection;
                    player.velocity.x = player.currentSlideSpeed;
                    player.StopSprint(); 
                }
            }
        }
    }

    /// <summary>
    /// Stops the smoke for every slide exit, including exits that skip SlideKickSlope's smoke
    /// handling.
    /// </summary>
    private void Update()
    {
        if (!player.sliding)
        {
            if (slideSmoke.isPlaying)
            {
                slideSmoke.Stop();
            }
        }
    }
}
