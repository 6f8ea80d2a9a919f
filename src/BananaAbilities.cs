/*
 * Implements Banana's two abilities by reading and writing shared Player state: a ground slam as
 * the primary ability and a wall slide with wall jump as the secondary. BananaSlam either starts a
 * slam or, if one is already running and cancelling is allowed, turns it into a short jump. Update
 * then detects the landing, runs SlamLand and starts the SlamCooldown coroutine, which clears the
 * slam state over the next 0.3 seconds. Wall sliding is checked each frame from collision flags
 * plus WallSlideRaycast, and WallJump starts a timed push away from the wall that Update counts
 * down. The stomp collider is widened during a slam and restored from the size cached in Start,
 * and breakable-rock collisions are off from slam start until landing or stop.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;

public class BananaAbilities : PlayerAbilities {
    
    //Banana slam
    [HideInInspector]
    public float slamVelocity = 15;
    /// <summary>
    /// Static, so every instance shares this moveSpeed used during a slam.
    /// </summary>
    public static float slamSpeed = 4f;

    //Wall Slide
    float wallJumpTime = .25f;
    /// <summary>
    /// Fall speed while sliding; holding down multiplies it by 1.75, so 3 becomes 5.25.
    /// </summary>
    float wallSlideSpeedMax = 3f;
    /// <summary>
    /// Seconds the player must hold away from the wall before the slide lets go.
    /// </summary>
    float wallStickTime = .25f;
    [SerializeField]
    private LayerMask wallSlideLayer;
    [SerializeField]
    private ParticleSystem wallSlideSmoke;
    [HideInInspector]
    public ParticleSystemRenderer wallSlideSmokeRenderer;
    [SerializeField]
    private BoxCollider2D stompCollider;
    [SerializeField]
    private GameObject bananaSlamDash;
    [SerializeField]
    private GameObject bananaSlamDashMetal;
    [SerializeField]
    private GameObject bananaSlamSmoke;
    [SerializeField]
    private GameObject bananaSlamExplosion;
    [SerializeField]
    private ParticleSystem rocks;
    private ParticleSystemRenderer slamRockRenderer;
    Player player;

    SpriteRenderer bananaSlamDashSprite;
    SpriteRenderer bananaSlamDashSpriteMetal;
    
    /// <summary>
    /// Set by WallJump and consumed once in Update to switch to sprinting if input points along
    /// wallDir.
    /// </summary>
    bool setSpeedAfterWallJump;

    /// <summary>
    /// True from SlamLand until the end of SlamCooldown; it blocks a new slam and a repeat landing,
    /// and it ends the dash trail.
    /// </summary>
    bool slamCooldown;
    /// <summary>
    /// Set when a wall jump runs into a wall on the wallDir side, stopping the forced push for the
    /// rest of wallTimer.
    /// </summary>
    bool hitWall;
    float wallTimer;
    /// <summary>
    /// Baseline stomp size from Start, restored by StopBananaSlam, ResetStomp and SlamCooldown.
    /// </summary>
    Vector2 stompSize;

    /// <summary>
    /// Every other method relies on these cached components.
    /// </summary>
    void Start() {
        wallSlideSmokeRenderer = wallSlideSmoke.GetComponent<ParticleSystemRenderer>();
        slamRockRenderer = rocks.GetComponent<ParticleSystemRenderer>();
        bananaSlamDashSprite = bananaSlamDash.GetComponent<SpriteRenderer>();
        bananaSlamDashSpriteMetal = bananaSlamDashMetal.GetComponent<SpriteRenderer>();
        player = GetComponent<Player>();
        stompSize = stompCollider.size;
    }
    
    /// <summary>
    /// Undoes slam state only if a slam is active, but clears slammedInWater whenever the player is
    /// out of water.
    /// </summary>
    void StopBananaSlam() {
        if (player.slamming) {
            player.ResetCollider();
            player.slamming = false;
            player.canCancelSlam = false;
            stompCollider.size = stompSize;

            // Animator state is left alone while swimming.
            if (!player.swimming) {
                player.anim.SetBool("Slamming", false);
                player.anim.Play("Idle");
            }

            BreakableRock.SetRockCollisionsActive(true);
        }

        if (!player.swimming)
            player.slammedInWater = false;
        
    }
    
    /// <summary>
    /// Spawns a copy of the dash sprite every 0.08 s until the slam ends, the cooldown starts or
    /// the player dies. It first waits for vertical velocity to reach zero or below.
    /// </summary>
    IEnumerator SlamParticleEffect() {

        yield return new WaitUntil(() => player.velocity.y <= 0);

        // Sorting layer is picked once per slam from the swimming state at that moment; the metal
        // variant copies it.
        bananaSlamDashSprite.sortingLayerName = player.swimming ? "BehindGround" : "Player";
        bananaSlamDashSpriteMetal.sortingLayerName = bananaSlamDashSprite.sortingLayerName;

        while (player.slamming && !slamCooldown && !player.dead) {
            var pos = new Vector3(player.rb.position.x, player.rb.position.y, 0);
            var bananaSlamObject = player.ironOyster
                ? Instantiate(bananaSlamDashMetal, pos, Quaternion.identity)
                : Instantiate(bananaSlamDash, pos, Quaternion.identity);
            bananaSlamObject.SetActive(true);
            if (player.antiGravity)
                bananaSlamObject.transform.localRotation = Quaternion.Euler(0, 0, 180);
            yield return new WaitForSeconds(0.08f);
        }
    }

    void BananaSlam() {
        if (player.dead)
            return;

        // Nothing happens while time runs at or below the character-swap slow-motion scale.
        if (Time.timeScale <= CharacterSwapUI.slowmoTimescale)
            return;

        // Start conditions: not already slamming, falling longer than timeBeforeFalling, not wall
        // sliding, hooked, climbing or crawling, no cooldown, and out of water unless ironOyster
        // is set.
        if ((!player.slamming && player.fallTime > player.timeBeforeFalling && !player.wallSliding && !player.onHook && !player.climbing) &&
            ((!player.swimming || (player.swimming && player.ironOyster)) && !slamCooldown && !player.crawling)) {
            if (player.longJumping)
                player.main["StopLongJump"].Invoke();

            // Turned back on in SlamLand or StopBananaSlam.
            BreakableRock.SetRockCollisionsActive(false);
            player.ResetCollider();
            player.playerUtils.CheckForCeilings();
            CharacterSwapUI.instance.OnAbilityUsed();
            player.slammedInWater = false;
            player.slamming = true;
            player.wallJumping = false;
            // Horizontal speed is zeroed so the slam starts straight along the gravity axis.
            player.velocity.x = 0;
            player.velocity.y = slamVelocity * player.gravityDirection;
            player.moveSpeed = slamSpeed;
            // Slightly wider stomp during the descent; SlamLand widens it to 5.5 on impact.
            stompCollider.size = new Vector2(stompSize.x + 0.4f, stompSize.y);
            player.anim.SetBool("Slamming", true);
            player.anim.Play("Banana Slam");
            AudioManager.instance.PlaySound(SoundEffects.Player, "GroundSlamLeap");
            StartCoroutine(SlamParticleEffect());
        } else if (player.slamming && player.canCancelSlam) {
            StopBananaSlam();
            CameraController.instance.SetY(false);
            player.anim.SetBool("Jumping", true);
            player.velocity.y = player.minJumpVelocity * player.gravityDirection;
            AudioManager.instance.PlaySound(SoundEffects.Player, "DoubleJump");
        }

    }
  
    /// <summary>
    /// Called from Update once per landing; it sets slamCooldown itself, so the landing check fails
    /// on later frames until SlamCooldown clears it.
    /// </summary>
    void SlamLand() {

        if (player.dead)
            return;

        BreakableRock.SetRockCollisionsActive(true);
        slamCooldown = true;
        // Wide impact hitbox, restored to stompSize 0.2 s later by SlamCooldown.
        stompCollider.size = new Vector2(5.5f, stompCollider.size.y);
        CameraController.instance.ShakeCamera(.3f, .25f);
        player.anim.SetBool("Slamming", false);
        player.moveSpeed = player.defaultSpeed;

        // One layer for rocks, smoke and explosion, placed behind the ground when underwater.
        var rockLayerName = player.swimming ? "BehindGround" : "ParticlesMain";
        slamRockRenderer.sortingLayerName = rockLayerName;
        rocks.Emit(2);

        if (!player.goalBallonPopped)
            AudioManager.instance.PlaySound(SoundEffects.Player, "GroundSlam");
        
        player.anim.Play("Banana Slam Land");

        // Two smoke puffs: i = 0 drifts 3 units left and i = 1 drifts 3 units right over 0.5 s.
        // The left one is flipped in normal gravity, the right one under anti-gravity because of
        // the 180° rotation.
        for (int i = 0; i < 2; i++) {
            var slamSmokeObject = Instantiate(bananaSlamSmoke);
            slamSmokeObject.transform.position = player.rb.position;
            slamSmokeObject.transform.DOLocalMoveX(i == 0 ?player.rb.position.x - 3 : player.rb.position.x + 3, 0.5f);
            slamSmokeObject.SetActive(true);

            if (player.antiGravity) {
                slamSmokeObject.transform.rotation = Quaternion.Euler(0, 0, 180);
            }

            var slamSmokeObjectSprite = slamSmokeObject.GetComponent<SpriteRenderer>();
            slamSmokeObjectSprite.sortingLayerName = rockLayerName;

            if (i == 0 && !player.antiGravity) {
                slamSmokeObjectSprite.flipX = true;
            } else if (i == 1 && player.antiGravity) {
                slamSmokeObjectSprite.flipX = true;
            }
        }
        
        // Spawned at the template object's own position rather than the player's.
        var explosionObject = Instantiate(bananaSlamExplosion, bananaSlamExplosion.transform.position, Quaternion.identity);
        explosionObject.SetActive(true); 
        explosionObject.GetComponent<SpriteRenderer>().sortingLayerName = rockLayerName;
    }

    public void ResetStomp() {
        stompCollider.size = stompSize;
    }
    
    /// <summary>
    /// Timeline: justLandedFromSlam for 0.2 s, then exit animation, then 0.1 s later slamming and
    /// slamCooldown clear, so a new slam can start no sooner than 0.3 s after landing.
    /// </summary>
    IEnumerator SlamCooldown() {
        player.justLandedFromSlam = true;
        yield return new WaitForSeconds(0.2f);
        stompCollider.size = stompSize;
        player.justLandedFromSlam = false;
        // Exit and idle animations are skipped when abilityAfterSlam is set, and the flag is
        // cleared at the end.
        if (!player.abilityAfterSlam && Player.currentCharacter == (int)Character.Banana)
            player.anim.Play("Banana Slam Exit");
        yield return new WaitForSeconds(0.1f);
        player.slamming = false;
        if (!player.abilityAfterSlam && !PlayerInput.instance.inputDisabled)
            player.anim.Play("Idle");
        slamCooldown = false;
        player.abilityAfterSlam = false;

    }

    /// <summary>
    /// Casts two rays in moveDirection from the player's x at the top and bottom origins. Length is
    /// collider width plus this frame's horizontal travel plus 0.015; for example width 1 at
    /// velocity.x 6 and deltaTime 0.02 gives 1 + 0.12 + 0.015 = 1.135.
    /// </summary>
    bool WallSlideRaycast() {
        var topOrigin = new Vector2(player.rb.position.x, player.controller.raycastOrigins.topLeft.y);
        var raycastLength = player.controller.raycastOrigins.topRight.x - player.controller.raycastOrigins.topLeft.x + Mathf.Abs(player.velocity.x * Time.deltaTime) + 0.015f;

        var topHit = Physics2D.Raycast(topOrigin, Vector2.right * player.moveDirection, raycastLength, wallSlideLayer);//Top full size
        var bottomHit = Physics2D.Raycast(new Vector2(player.rb.position.x, player.controller.raycastOrigins.bottomLeft.y), Vector2.right * player.moveDirection, raycastLength, wallSlideLayer);//Bottom full size

        if (topHit) {
            // A hit whose normal is not 90° from up (a slope) rejects the slide, unless its parent
            // is tagged One-sided or One-way-Platform.
            if (Mathf.RoundToInt(Vector2.Angle(topHit.normal, Vector2.up)) != 90 && !topHit.transform.parent.CompareTag("One-sided") && !topHit.transform.parent.CompareTag("One-way-Platform")) //Check collider's angle
                return false;
        }

        if (bottomHit) {
            if (Mathf.RoundToInt(Vector2.Angle(bottomHit.normal, Vector2.up)) != 90 && !bottomHit.transform.parent.CompareTag("One-sided") && !bottomHit.transform.parent.CompareTag("One-way-Platform")) //Check collider's angle
                return false;
        }


        //Only want the wall jump/slide if Banana hits two colliders
        if (topHit && bottomHit)
            return true;
        else
            return false;
    }

    /// <summary>
    /// Runs only if not already wall jumping. Vertical launch is defaultMaxJumpVelocity / 1.15
    /// along gravity, so 23 gives 20. Horizontal speed uses wallDir, which Update set to point away
    /// from the wall.
    /// </summary>
    void WallJump() {

        if (player.dead)
            return;

        if (!player.wallJumping) {
            hitWall = false;
            player.wallJumping = true;
            player.jumped = true;
            wallTimer = wallJumpTime;
            setSpeedAfterWallJump = true;
            player.anim.SetBool("WallSliding", false);
            player.anim.SetBool("Jumping", true);
            player.wallSliding = false;
            AudioManager.instance.StopSound(SoundEffects.Player, "WallSlide");
            wallSlideSmoke.Stop();
            player.velocity.y = player.defaultMaxJumpVelocity * player.gravityDirection / 1.15f;
            player.velocity.x = player.defaultSpeed * player.wallDir;
            // Banana now faces away from the wall he left.
            player.faceDirection = -player.faceDirection;
            player.sprite.flipX = !player.sprite.flipX;
            AudioManager.instance.PlaySound(SoundEffects.Player, "Jump");
        }
    }
  
    void Update() {

        if (player.dead)
            return;

        // For any other character, wall-jump and slam-landing flags are cleared and the explosion
        // template is hidden before returning.
        if (Player.currentCharacter != (int)Character.Banana) {
            wallTimer = 0;
            player.justLandedFromSlam = false;
            player.wallJumping = false;
            if (bananaSlamExplosion.activeSelf)
                bananaSlamExplosion.SetActive(false);
            return;
        }

        if (player.slammedInWater && player.ironOyster)
            player.slammedInWater = false;

        //When he is slamming and is able to hit the ground or animations and effects are already playing
        if (player.slamming && (player.controller.collisions.below || player.AntiGravityFloor()) && !slamCooldown && !player.slammedInWater) {
            SlamLand();
            StartCoroutine(SlamCooldown());
        }

        // A water slam reaching the bottom ends quietly without the landing effects.
        if (player.slammedInWater && player.controller.collisions.below && player.slamming)
            StopBananaSlam();

        if (player.controller.collisions.below)
            player.canCancelSlam = true;

        if (setSpeedAfterWallJump && player.directionalInput.x == player.wallDir) {
            player.main["Sprint"].Invoke();
            player.moveSpeed = player.sprintSpeed;
            PlayerInput.instance.sprinting = true;
            setSpeedAfterWallJump = false;

        }

        if (Player.currentCharacter == (int)Character.Banana && !player.slamming && (!player.swimming || (player.swimming && player.ironOyster)) && !player.wallJumping && !player.controller.collisions.slidingDownMaxSlope) { //If he is able to wall slide
            if (!PlayerInput.instance.inputDisabled) {
                // Local direction toward the wall (-1 = left), used to detect holding away;
                // player.wallDir below is its opposite.
                var wallDir = (player.controller.collisions.left) ? -1 : 1;

                if ((player.controller.collisions.left || player.controller.collisions.right) && !player.controller.collisions.below && !player.AntiGravityFloor() && !player.takingDamage && WallSlideRaycast() && !player.controller.collisions.climbingSlope) { //If not climbing up a tilemap slope or on the floor and taking damage from a boss etc
                    // Sliding engages only while moving with gravity: falling normally, or rising
                    // under anti-gravity.
                    if ((player.velocity.y < 0 && !player.antiGravity) || (player.velocity.y > 0 && player.antiGravity)) {
                        player.wallDir = (player.controller.collisions.left) ? 1 : -1;
                        player.faceDirection = -player.wallDir;
                        CharacterSwapUI.instance.OnAbilityUsed();
                        player.forceBounceVelocity = false;
                        player.wallSliding = true;
                        player.jumped = false;

                        if (Time.timeScale != 0)
                            AudioManager.instance.PlaySound(SoundEffects.Player, "WallSlide", true);
                        if (CameraController.instance)
                            CameraController.instance.SetY(false);
                        player.anim.SetBool("WallSliding", true);

                        if (player.longJumping)
                            player.main["StopLongJump"].Invoke();

                        if (player.crawling)
                            player.main["StopCrawl"].Invoke();

                        if (!wallSlideSmoke.isEmitting) {
                            wallSlideSmoke.transform.localPosition = new Vector2(0.22f * player.moveDirection, wallSlideSmoke.transform.localPosition.y);
                            wallSlideSmoke.Play();
                        }


                        if (player.directionalInput.y < 0) //Banana falls a lot slower when he is on a wall
                            player.velocity.y = -wallSlideSpeedMax * player.gravityDirection * 1.75f;
                        else player.velocity.y = -wallSlideSpeedMax * player.gravityDirection;
                    }

                    // While timeToWallUnstick is positive, horizontal motion is pinned. Holding a
                    // nonzero direction other than toward the wall counts it down, anything else
                    // refills it, and reaching zero ends the slide; at 60 fps 0.25 s is about 15
                    // frames.
                    if (player.timeToWallUnstick > 0) { //Prevent Banana immeadiately jumping
                        player.velocityXSmoothing = 0;
                        player.velocity.x = 0;

                        if (player.directionalInput.x != wallDir && player.directionalInput.x != 0) { //If player is holding back
                            player.timeToWallUnstick -= Time.deltaTime;
                        } else player.timeToWallUnstick = wallStickTime; //Reset

                        if (player.timeToWallUnstick <= 0)
                            ResetAbility();
                    } else player.timeToWallUnstick = wallStickTime;

                }

            }
        }

        // The slide also ends when the rays lose the wall, on a max slope, or when input is
        // disabled.
        if (!WallSlideRaycast() && player.wallSliding)
            ResetAbility();

        if ((player.wallSliding && player.controller.collisions.slidingDownMaxSlope) || PlayerInput.instance.inputDisabled) 
            ResetAbility();

        // During wallTimer, horizontal speed is forced to defaultSprintSpeed away from the wall
        // unless a bounce or a wall hit overrides it. Afterwards sprint speed is kept only if the
        // player holds wallDir and already moves at sprintSpeed or more.
        if (player.wallJumping) {
            if (wallTimer > 0) {
                wallTimer -= Time.deltaTime;
                if (!player.forceBounceVelocity && !hitWall)
                    player.velocity.x = player.wallDir * player.defaultSprintSpeed; //Give Banana force in the direction of the wall jump   

                //If Banana is still jumping towards the wall, stop him from hitting the wall behind 
                if ((player.controller.collisions.left && player.wallDir < 0) || (player.controller.collisions.right && player.wallDir > 0)) {
                    hitWall = true;
                    player.velocity.x = 0;
                }
            } else { //Reset
                if (player.directionalInput.x == player.wallDir && Mathf.Abs(player.velocity.x) >= player.sprintSpeed) {
                    player.moveSpeed = player.sprintSpeed;
                } else {
                    setSpeedAfterWallJump = false;
                    PlayerInput.instance.sprinting = false;
                    player.moveSpeed = player.defaultSpeed;
                }
                player.wallJumping = false;
            }
        }

        // Slide-kick rock particles are switched off once the player is no longer sliding.
        if (player.slideKick.rockParticlesEnabled && !player.sliding) {
            player.slideKick.SetBananaSlideKickParticles(false);
        }
    }
  
    /// <summary>
    /// Ends only the wall slide; slam and wall-jump state are untouched.
    /// </summary>
    public override void ResetAbility() {

        player.wallSliding = false;
        player.anim.SetBool("WallSliding", false);
        AudioManager.instance.StopSound(SoundEffects.Player, "WallSlide");
        wallSlideSmoke.Stop();
    }

    //Primary input buttons
    public override void TriggerAbility() {
        BananaSlam();
    }

    /// <summary>
    /// Slam flags are forced off here even when StopBananaSlam skipped its work.
    /// </summary>
    public override void CancelAbility() {
        StopBananaSlam();
        player.slamming = false;
        slamCooldown = false;
    }

    //Secondary input buttons
    public override void TriggerSecondAbility() {
        WallJump();
    }

    /// <summary>
    /// Zeroing wallTimer makes Update's next wall-jump pass take the reset branch.
    /// </summary>
    public override void CancelSecondAbility() {
        ResetAbility();
        wallTimer = 0;
        setSpeedAfterWallJump = false;
    }

    public override bool HasSecondAbility() {
        return true;
    }

}
