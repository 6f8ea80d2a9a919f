/*
 * Moves a 2D platformer character each frame. Update reads the many public state flags, computes
 * horizontal velocity, adds gravity, clamps falling speed and hands that frame's displacement to
 * Controller2D.Move. After the move it uses the reported collisions to settle vertical speed.
 * Start must run before any other use: it fetches the sibling movement components, picks the
 * ability set for the static currentCharacter, derives gravity and jump velocities, and fills the
 * main action map that StopAbilities indexes. Iron oyster mode, anti-gravity, hit-stop pauses and
 * scripted MoveTo walks change speed, gravity or time scale for a while, and each has its own path
 * that puts those values back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using MEC;
using UnityEngine;

/// <summary>
/// Unity adds a Controller2D whenever this component is attached, so GetPlayerComponents always
/// finds one, and SetVariables can read its collision mask.
/// </summary>
[RequireComponent(typeof(Controller2D))]
public class Player : MonoBehaviour
{
    // Character abilities
    [SerializeField] AzuraAbilities azuraAbilities;
    [SerializeField] CardinalAbilities cardinalAbilities;
    public PistachioAbilities pistachioAbilities;
    public BananaAbilities bananaAbilities;
    [SerializeField] GameObject ironOysterPlayer;
    /// <summary>
    /// The active character's ability set, chosen by SetAbilities from currentCharacter.
    /// CancelAbilities, ResetAbilities and the parasol handling in Update all call through it.
    /// </summary>
    [HideInInspector] public PlayerAbilities abilities;

    /// <summary>
    /// moveSpeed and sprintSpeed are copied into defaultSpeed and defaultSprintSpeed in
    /// SetVariables, so iron oyster and other effects can later restore the values set here.
    /// </summary>
    [HideInInspector] public float moveSpeed = 6f;
    [HideInInspector] public float sprintSpeed = 10f;
    /// <summary>
    /// Negative cap on falling speed. Slams get a cap 12 lower and air kicks a cap 6 lower (see
    /// SetVariables), and anti-gravity mirrors all three caps.
    /// </summary>
    [HideInInspector] public float terminalVelocity = -18f;
    [HideInInspector] public float longJumpSpeed = 10f;
    [HideInInspector] public float glideVelocity = -1.5f;
    [HideInInspector] public float timeGlide = 3f;
    /// <summary>
    /// jumpHeight and timeToJumpApex are the two inputs from which gravity and maxJumpVelocity are
    /// derived, and minJumpHeight sets minJumpVelocity.
    /// </summary>
    float jumpHeight = 5f;
    float minJumpHeight = 0.8f;
    float timeToJumpApex = 0.44f;
    /// <summary>
    /// Units per second by which a grounded actualSpeed above sprint speed eases back to moveSpeed
    /// in Update.
    /// </summary>
    float decelerateRate = 20f;
    /// <summary>
    /// One-off speed loss on the first grounded frame while actualSpeed exceeds moveSpeed. It is
    /// scaled by Time.deltaTime, so at 60 fps it removes about 2.33.
    /// </summary>
    float frictionOnLand = 140f;

    /// <summary>
    /// 1 for normal gravity and -1 for anti-gravity. It multiplies the per-frame gravity step and
    /// the terminal-velocity values written in Update.
    /// </summary>
    [HideInInspector] public int gravityDirection = 1;
    

    /// <summary>
    /// Maps action names to methods on the movement components. It stays empty until
    /// SetMainDictionary runs in Start, and reading a missing key throws.
    /// </summary>
    public Dictionary<string, Action> main = new Dictionary<string, Action>();

    // Movement bools
    [HideInInspector] public Rigidbody2D rb;
    [HideInInspector] public bool sliding = false;
    [HideInInspector] public bool sprinting = false;
    [HideInInspector] public bool crawling = false;
    [HideInInspector] public bool swimming = false;
    [HideInInspector] public bool onHook = false;
    [HideInInspector] public bool longJumping = false;
    [HideInInspector] public bool takingDamage = false;
    [HideInInspector] public bool airKicking = false;
    [HideInInspector] public bool hideOrbs = false;
    [HideInInspector] public bool overwriteXVelocity = false;
    [HideInInspector] public bool canSwap = false;

    [HideInInspector] public bool slammedInWater = false;
    [HideInInspector] public bool parasolStabbing = false;
    [HideInInspector] public bool gliding = false;

    [HideInInspector] public bool dashing = false;

    [HideInInspector] public bool doubleJumping = false;
    [HideInInspector] public bool doubleJumped = false;

    [HideInInspector] public bool slamming = false;
    [HideInInspector] public bool wallSliding = false;
    [HideInInspector] public bool wallJumping = false;
    [HideInInspector] public bool underwaterGliding = false;
    [HideInInspector] public bool canCancelSlam = false;
    [HideInInspector] public bool dead = false;
    [HideInInspector] public bool freezePlayer = false;
    [HideInInspector] public bool forceBounceVelocity = false;
    [HideInInspector] public bool jumpedFromClimb = false;
    [HideInInspector] public bool climbing = false;
    [HideInInspector] public bool doOverwriteParasolBounce = false;

    [HideInInspector] public bool justLandedFromSlam = false;
    [HideInInspector] public bool abilityAfterSlam = false;
    [HideInInspector] public bool airKicked = false;
    [HideInInspector] public bool canDash = false;
    [HideInInspector] public bool jumpedOnSlope = false;

    [HideInInspector] public bool invincible = false;
    [HideInInspector] public bool swimSurfaced = false;

    [HideInInspector] public bool glideStarted = false;
    [HideInInspector] public bool glideShortJumped = false;

    // Debug
    [HideInInspector] public bool debugEnabled = false;
    [HideInInspector] public bool ranOutOfStamina = false;

    // Homing attack
    [HideInInspector] public bool homingAttacking = false;
    [HideInInspector] public bool ironOyster = false;
    [HideInInspector] public bool canHomingAttack = true;
    [HideInInspector] public bool jumped = false;
    [HideInInspector] public bool physicsDisabled = false;
    [HideInInspector] public bool antiGravity = false;
    
    [HideInInspector] public bool homingAttackJumped = false;
    [HideInInspector] public bool goalBallonPopped = false;
    [HideInInspector] public bool dashBurst = false;

    [HideInInspector] public bool homingAttacked = false;

    // Movement properties
    [HideInInspector] public float moveDirection;
    [HideInInspector] public float faceDirection;
    [HideInInspector] public float glideTimer;
    [HideInInspector] public float airKickLandTimer;

    // Controller
    [HideInInspector] public LayerMask collisionLayer;

    // Other Objects
    public LightingSpriteRenderer2D playerLight;
    [HideInInspector] public GameObject playerSprite;
    public ParticleSystem sprintSmoke;

    [HideInInspector] public Vector2 directionalInput;
    public Vector2 velocity;
    [HideInInspector] public Vector2 colliderSize;
    [HideInInspector] public Vector2 colliderOffset;
    [HideInInspector] public float extraJumpHeight;
    [HideInInspector] public float currentSlideSpeed;
    [HideInInspector] public float damageDir;
    [HideInInspector] public float inputXOnLongJump;
    [HideInInspector] public float fallTime;
    [HideInInspector] public float exitWaterTimer;
    [HideInInspector] public float maxJumpVelocity;
    [HideInInspector] public float minJumpVelocity;
    /// <summary>
    /// Running state that Mathf.SmoothDamp keeps between frames. It is zeroed when a wall stops the
    /// player or a slope jump restarts the smoothing.
    /// </summary>
    [HideInInspector] public float velocityXSmoothing;
    [HideInInspector] public float timeToWallUnstick;
    /// <summary>
    /// While this is above zero and the player is wall sliding, SetDirectionalInput leaves the
    /// facing direction unchanged.
    /// </summary>
    [HideInInspector] public float wallDir;
    /// <summary>
    /// 0 means no speed reset is pending. Otherwise it holds the Time.time at which horizontal
    /// speed fell to defaultSpeed or below and playerUtils.ResetSpeed was started.
    /// </summary>
    [HideInInspector] public float speedTimeout;
    [HideInInspector] public float defaultSpeed;
    [HideInInspector] public float defaultSprintSpeed;
    [HideInInspector] public float defaultMaxJumpVelocity;
    [HideInInspector] public float gravity;
    /// <summary>
    /// Base SmoothDamp times for horizontal speed. SetVelocityX scales them by the iron oyster
    /// factor.
    /// </summary>
    [HideInInspector] public float accelerationTimeAirborne = .2f;
    [HideInInspector] public float accelerationTimeGrounded = .1f;
    [HideInInspector] public float timeBeforeFalling = .08f;
    [HideInInspector] public float knockbackSpeed = 3;
    /// <summary>
    /// Scales jump velocity and some gravity terms while iron oyster is active. It is 1 otherwise
    /// and is set back to 1 by StopIronOyster.
    /// </summary>
    [HideInInspector] public float gravityMultiplier = 1;

    // LayerMasks
    public LayerMask parasolLayers;

    // Colliders
    public BoxCollider2D slideCollisionTrigger;
    public BoxCollider2D slideCollisionCollider;
    public BoxCollider2D crawlCollider;
    public BoxCollider2D regularCollision;
    public BoxCollider2D airKickHitbox;

    // Animator
    [HideInInspector] public Animator anim;

    // Scripts
    PlayerClimb playerClimb;
    PlayerSprint playerSprint;
    PlayerDamage playerDamage;
    [HideInInspector] public PlayerJump playerJump;
    [HideInInspector] public PlayerBounce playerBounce;
    [HideInInspector] public PlayerSlideKick slideKick;
    [HideInInspector] public PlayerUtils playerUtils;
    [HideInInspector] public PlayerCrawl playerCrawl;
    [HideInInspector] public PlayerSprite spriteMethods;
    [HideInInspector] public PlayerSwim playerSwim;
    [HideInInspector] public CharacterSwapping characterSwapping;

    // Actual managers
    public Controller2D controller;

    // SpriteRenderers
    public SpriteRenderer fairySprite;
    public SpriteRenderer sprite;
    [HideInInspector] public ParticleSystemRenderer sprintSmokeRenderer;

    // Transforms
    public Transform spriteContainer;

    // Private Floats
    float lastInputY;

    /// <summary>
    /// Derived in SetVariables. With the default terminalVelocity of -18 these come to -30 for
    /// slams and -24 for air kicks.
    /// </summary>
    float slamTerminalVelocity;
    float airKickTerminalVelocity;

    // Private CoroutineHandles
    CoroutineHandle ironOysterTimer;

    // Public Player instance
    public static Player instance;

    /// <summary>
    /// Static, so the chosen character and the swap permission are shared by every Player instance
    /// and stay set when a new Player starts.
    /// </summary>
    public static int currentCharacter = 0;
    public static bool canSwapCharacter = true;

    public Fairy fairy;

    // Powers
    public GameObject slidePow;

    // Other GameObjects
    public GameObject playerOrbs;

    // Private state
    float actualSpeed;
    /// <summary>
    /// Makes the landing friction run on one frame per touchdown. It is set on the first grounded
    /// frame while actualSpeed is above moveSpeed, and cleared as soon as the player leaves the
    /// ground.
    /// </summary>
    bool landed;

    /// <summary>
    /// Caches the sibling movement components. SetMainDictionary binds their methods, so this must
    /// run before it.
    /// </summary>
    void GetMovementComponents()
    {
        slideKick = GetComponent<PlayerSlideKick>();
        playerJump = GetComponent<PlayerJump>();
        playerClimb = GetComponent<PlayerClimb>();
        playerSprint = GetComponent<PlayerSprint>();
        playerCrawl = GetComponent<PlayerCrawl>();
        playerUtils = GetComponent<PlayerUtils>();
        playerDamage = GetComponent<PlayerDamage>();
        playerBounce = GetComponent<PlayerBounce>();
        spriteMethods = GetComponent<PlayerSprite>();
        playerSwim = GetComponent<PlayerSwim>();
    }

    /// <summary>
    /// The sprite field is overwritten with the first SpriteRenderer found on this object or its
    /// children. sprintSmoke must already be assigned, because its renderer is read here.
    /// </summary>
    void GetPlayerComponents()
    {
        controller = GetComponent<Controller2D>();
        rb = GetComponent<Rigidbody2D>();
        anim = GetComponentInChildren<Animator>();
        sprite = GetComponentInChildren<SpriteRenderer>();
        characterSwapping = GetComponent<CharacterSwapping>();
        sprintSmokeRenderer = sprintSmoke.GetComponent<ParticleSystemRenderer>();
    }

    /// <summary>
    /// Captures defaults and derives jump physics. With jumpHeight 5 and apex time 0.44, gravity is
    /// -10 / 0.1936 ≈ -51.65. maxJumpVelocity is 51.65 × 0.44 + 1 ≈ 23.73, and minJumpVelocity is
    /// √(2 × 51.65 × 0.8) ≈ 9.09.
    /// </summary>
    void SetVariables()
    {
        defaultSpeed = moveSpeed;
        defaultSprintSpeed = sprintSpeed;
        colliderSize = regularCollision.size;
        colliderOffset = regularCollision.offset;
        // Relies on SetupSprite having already set flipX from the checkpoint direction.
        faceDirection = sprite.flipX ? -1 : 1;

        canSwap = true;
        canCancelSlam = true;

        collisionLayer = controller.collisionMask;

        // Comes from h = ½·g·t² at the apex, with the sign made negative so that positive y is up.
        gravity = -(2 * jumpHeight) / Mathf.Pow(timeToJumpApex, 2);
        maxJumpVelocity = Mathf.Abs(gravity) * timeToJumpApex + 1;
        defaultMaxJumpVelocity = maxJumpVelocity;
        minJumpVelocity = Mathf.Sqrt(2 * Mathf.Abs(gravity) * minJumpHeight);
        slamTerminalVelocity = terminalVelocity - 12;
        airKickTerminalVelocity = terminalVelocity - 6;
    }

    /// <summary>
    /// Recomputes the same formula as SetVariables from the current jumpHeight and timeToJumpApex,
    /// without reading the cached gravity field.
    /// </summary>
    public float GetGravity()
    {
        return -(2 * jumpHeight) / Mathf.Pow(timeToJumpApex, 2);
    }

    void SetMainDictionary()
    {
        main["Crawl"] = playerCrawl.Crawl;
        main["StopCrawl"] = playerCrawl.StopCrawl;
        main["Sprint"] = playerSprint.Sprint;
        main["Jump"] = playerJump.Jump;
        main["SlideKick"] = slideKick.DoSlideKick;
        main["ParasolBounce"] = playerBounce.ParasolBounce;
        main["CancelJump"] = playerJump.CancelJump;
        main["StopLongJump"] = playerJump.StopLongJump;
        main["SwapCharacter"] = playerUtils.SwapCharacter;
    }

    /// <summary>
    /// Restores the standing collider size and offset captured in SetVariables. It then recomputes
    /// the controller's ray spacing for the new bounds and checks for ceilings above.
    /// </summary>
    public void ResetCollider()
    {
        regularCollision.size = colliderSize;
        regularCollision.offset = colliderOffset;
        controller.CalculateRaySpacing();
        playerUtils.CheckForCeilings();
    }

    /// <summary>
    /// Moves every player-related renderer back to its default sorting layer and order. The fairy
    /// renderer is touched only when both the fairy and its sprite are assigned.
    /// </summary>
    public void ResetSpriteLayer()
    {
        sprite.sortingLayerName = "Player";
        sprite.sortingOrder = 0;

        sprintSmokeRenderer.sortingLayerName = "Player";
        sprintSmokeRenderer.sortingOrder = 1;

        if (fairy != null && fairySprite != null)
        {
            fairySprite.sortingLayerName = "Player";
            fairySprite.sortingOrder = -1;
        }

        for (int i = 0; i < pistachioAbilities.leafParticleRenderers.Length; i++)
        {
            pistachioAbilities.leafParticleRenderers[i].sortingLayerName = "Player";
            pistachioAbilities.leafParticleRenderers[i].sortingOrder = 2;
        }

        bananaAbilities.wallSlideSmokeRenderer.sortingLayerName = "Default";
        bananaAbilities.wallSlideSmokeRenderer.sortingOrder = 0;

        playerBounce.stabParticleRenderer.sortingLayerName = "ParticlesMain";
        playerBounce.stabParticleRenderer.sortingOrder = 0;
    }

    /// <summary>
    /// Faces the sprite left when the checkpoint direction is negative, and with no
    /// CheckpointManager it faces right. It then starts playerUtils.Blink as a Unity coroutine, so
    /// playerUtils must already be cached.
    /// </summary>
    void SetupSprite()
    {
        sprite.flipX = CheckpointManager.instance != null && CheckpointManager.instance.dir < 0;
        playerSprite = sprite.gameObject;
        StartCoroutine(playerUtils.Blink());
    }

    /// <summary>
    /// Snaps the rigidbody onto the ground below the regular collider. It passes -1 when the
    /// checkpoint direction is negative and 1 otherwise.
    /// </summary>
    public void PositionPlayerOnGround(bool checkPlatforms = false)
    {
        int dir = CheckpointManager.instance != null && CheckpointManager.instance.dir < 0 ? -1 : 1;
        rb.PositionOnGround(regularCollision, dir: dir, checkPlatforms: checkPlatforms);
    }

    /// <summary>
    /// Waits one MEC frame before snapping to the ground, so the positioning runs after the current
    /// frame's updates.
    /// </summary>
    private IEnumerator<float> PositionPlayerOnGroundOnRespawn(bool checkPlatforms = false)
    {
        yield return Timing.WaitForOneFrame;
        PositionPlayerOnGround(checkPlatforms);
    }

    public void SetPlayerOrbsActive(bool active = true)
    {
        playerOrbs.SetActive(active);
    }

    /// <summary>
    /// Holds takingDamage on while input stays disabled after a respawn. This keeps Update on the
    /// knockback branch until input returns.
    /// </summary>
    private IEnumerator<float> OnRespawn()
    {
        while (PlayerInput.instance.inputDisabled)
        {
            yield return Timing.WaitForOneFrame;
        }
        takingDamage = false;
    }

    /// <summary>
    /// The order matters. Movement components come first because SetupSprite and SetMainDictionary
    /// use them. GetPlayerComponents supplies sprite, controller and rb before SetupSprite,
    /// SetVariables and the ground snap read them.
    /// </summary>
    void Start()
    {
        // A zero checkpoint position is read as "no checkpoint", so the scene's placed position is
        // kept.
        if (CheckpointManager.instance && CheckpointManager.instance.checkpointPosition != Vector2.zero)
        {
            transform.position = CheckpointManager.instance.checkpointPosition;
        }

        if (CollectibleManager.instance)
        {
            CollectibleManager.instance.ResetCollectibles();
        }
        else
        {
            print("No collectible manager found!");
        }

        instance = this;

        GetMovementComponents();
        SetAbilities();
        GetPlayerComponents();
        SetupSprite();
        SetVariables();
        SetMainDictionary();

        int dir = CheckpointManager.instance != null && CheckpointManager.instance.dir < 0 ? -1 : 1;
        rb.PositionOnGround(regularCollision, dir: dir, checkPlatforms: true);

        print("Gravity: " + gravity + " Jump Velocity: " + maxJumpVelocity);

        if (PlayerInput.instance != null && PlayerInput.instance.inputDisabled)
        {
            takingDamage = true;
            Timing.RunCoroutine(OnRespawn().CancelWith(gameObject));
        }

        // Steps the 2D physics world once by hand, using the current deltaTime.
        Physics2D.Simulate(Time.deltaTime);
    }

    /// <summary>
    /// Clears the flags that limit abilities to one use per airtime and re-enables dashing, slam
    /// cancel and swapping. It also needs the LevelHUD and CharacterSwapUI singletons to exist.
    /// </summary>
    public void RechargeAbilities()
    {
        canDash = true;
        doubleJumped = false;
        doubleJumping = false;
        longJumping = false;
        airKicked = false;
        abilityAfterSlam = false;
        wallJumping = false;
        homingAttacked = false;
        canCancelSlam = true;
        canSwap = true;


        LevelHUD.instance.ShowHUDElement(LevelHUDElement.CharacterWheel);
        CharacterSwapUI.instance.Recharge();
    }

    /// <summary>
    /// Spawns a short-lived impact effect in front of the sprite. For example, sliding while facing
    /// left puts it at (-1.75, -0.5) relative to the sprite.
    /// </summary>
    public void SlidePow()
    {
        Vector3 powOffset;

        if (sliding)
        {
            powOffset = (Vector3.right * 1.75f * faceDirection) - (Vector3.up * 0.5f);
        }
        else if (doubleJumping)
        {
            powOffset = Vector3.right * 1.25f * faceDirection;
        }
        else
        {
            powOffset = Vector3.right * 0.65f * faceDirection;
        }
        // The effect is parented to the sprite so localPosition is relative to it. It is then
        // unparented so it stays fixed in the world, and it is destroyed after 0.07 seconds.
        GameObject powInstance = Instantiate(slidePow, sprite.transform);
        powInstance.transform.localPosition = powOffset;
        powInstance.transform.SetParent(null);
        Destroy(powInstance, 0.07f);
    }

    /// <summary>
    /// Skips the pause when time is already stopped, so a second pause cannot overlap a running one
    /// and then restore the time scale early.
    /// </summary>
    public void SlidePause()
    {
        if (Time.timeScale != 0)
        {
            StartCoroutine(_SlidePause());
        }
    }

    /// <summary>
    /// Freezes time for 0.1 seconds of real time. WaitForSecondsRealtime ignores timeScale, which
    /// is why the wait still ends while the game is frozen. Afterwards it restores the swap
    /// slow-motion scale if that is active, or 1 otherwise.
    /// </summary>
    public IEnumerator _SlidePause()
    {
        Time.timeScale = 0;

        yield return new WaitForSecondsRealtime(0.1f);

        if (CharacterSwapUI.slowmo)
        {
            Time.timeScale = CharacterSwapUI.slowmoTimescale;
        }
        else
        {
            Time.timeScale = 1;
        }
    }
    /// <summary>
    /// Returns false when either singleton is missing. Otherwise it returns true only if the player
    /// is alive, not hurt, not in any grounded-pose or slam state, time is running, no dialogue is
    /// open and input is enabled.
    /// </summary>
    public bool CheckSwapConditions()
    {
        return DialogueManager.instance != null &&
        PlayerInput.instance != null &&
         (!takingDamage &&
        !dead &&
        Time.timeScale > 0 &&
        !sliding &&
        !crawling &&
        !wallSliding &&
        !slamming &&
        !DialogueManager.instance.dialogueInUse &&
        !PlayerInput.instance.inputDisabled
         );
    }

    /// <summary>
    /// Maps the static currentCharacter to a serialized ability set. A value that matches no listed
    /// character leaves abilities as it was.
    /// </summary>
    public void SetAbilities()
    {
        if(currentCharacter == (int)Character.Cardinal)
        {
            abilities = cardinalAbilities;
        }
        else if(currentCharacter == (int)Character.Azura)
        {
            abilities = azuraAbilities;
        }
        else if(currentCharacter == (int)Character.Pistachio)
        {
            abilities = pistachioAbilities;
        }
        else if(currentCharacter == (int)Character.Banana)
        {
            abilities = bananaAbilities;
        }
    }

    /// <summary>
    /// All input is ignored while sliding, so the slide keeps its stored direction and facing.
    /// </summary>
    public void SetDirectionalInput(Vector2 input)
    {
        if (!sliding)
        {
            directionalInput = input;

            if (Mathf.Abs(input.x) > 0)
            {
                // Play turn

                if (faceDirection != input.x && controller.collisions.below && !crawling && PlayerInput.instance.CheckSprintInput(true) && Mathf.Abs(velocity.x) > 4)
                {
                    anim.Play("Turn");
                }

                // Facing follows the input unless the player is wall sliding with unstick time
                // left.
                if (!wallSliding || (wallSliding && timeToWallUnstick <= 0))
                {
                    faceDirection = input.x;
                    controller.collisions.faceDir = (int)input.x;
                }
            }
            // Any change in vertical input clears jumpedFromClimb.
            if (lastInputY != input.y)
            {
                jumpedFromClimb = false;
            }
            lastInputY = input.y;
        }
    }

    /// <summary>
    /// Forwards to PlayerDamage. The default damage position is the zero vector.
    /// </summary>
    public void TakeDamage(Vector3 dmgPos = default(Vector3), bool instantKill = false, bool knockback = true)
    {
        playerDamage.TakeDamage(dmgPos, instantKill, knockback);
    }

    public void KillPlayer()
    {
        playerDamage.KillPlayer();
    }

    /// <summary>
    /// The second ability is cancelled only when the current set reports that it has one.
    /// </summary>
    public void CancelAbilities()
    {
        abilities.CancelAbility();

        if(abilities.HasSecondAbility())
        {
            abilities.CancelSecondAbility();
        }
    }

    public void ResetAbilities()
    {
        abilities.ResetAbility();
        
        if(abilities.HasSecondAbility())
        {
            abilities.ResetSecondAbility();
        }
    }

    /// <summary>
    /// Forwards to PlayerBounce. A null bounceDir is passed through unchanged.
    /// </summary>
    public void Bounce(float yVelocity = 0, bool forceVelocity = false, Vector2? bounceDir = null, bool overwriteParasolBounce = false)
    {
        playerBounce.Bounce(yVelocity, forceVelocity, bounceDir, overwriteParasolBounce);
    }

    public bool CrawlRaycast()
    {
        return playerCrawl.CrawlRaycast();

    }

    public bool CanGetUp()
    {
        return playerCrawl.CanGetUp();
    }

    /// <summary>
    /// Uses the main action map, so it throws if called before Start has filled it.
    /// </summary>
    public void StopAbilities()
    {
        CancelAbilities();
        StopSprint(true);
        StopSlideKick();
        main["StopLongJump"]();
        main["StopCrawl"]();
    }

    /// <summary>
    /// True when the rigidbody is more than 0.4 units above the given height. For example, y 5.0
    /// against 4.5 gives 4.6 &gt; 4.5, so true.
    /// </summary>
    public bool CheckIfStabIsAbovePosition(float yPosToCheck)
    {
        return rb.position.y - 0.4f > yPosToCheck;
    }

    public void StopSlideKick(bool resetVelocity = false)
    {
        slideKick.StopSlideKick(resetVelocity);
    }

    public void StopSprint(bool force = false)
    {
        playerSprint.StopSprint(force);
    }

    IEnumerator _MoveTo(float x)
    {
        bool hideOrbsWas = hideOrbs;
        hideOrbs = true;
        while (Mathf.Abs(rb.position.x - x) > 0.01f)
        {
            velocity.x = defaultSpeed;
            yield return null;
        }
        hideOrbs = hideOrbsWas;
    }

    /// <summary>
    /// Tweens the rigidbody to x at a linear pace. For example, going from x 0 to 12 with
    /// defaultSpeed 6 takes 12 / 6 × 1.3 = 2.6 seconds and faces right. Mathf.Sign(0) is 1, so a
    /// zero-length move also faces right. hideOrbs stays true until the tween completes.
    /// </summary>
    public Tweener MoveTo(float x)
    {
        bool falling = false;
        hideOrbs = true;

        float movementToMake = rb.position.x - x;
        float jumpDuration = (Mathf.Abs(movementToMake) / defaultSpeed) * 1.3f;

        faceDirection = Mathf.Sign(-movementToMake);

        // Swaps between walking and falling animations whenever ground contact changes. It loops
        // until OnComplete clears hideOrbs.
        IEnumerator _MoveToFallingAnimation()
        {
            while (hideOrbs)
            {
                if (controller.collisions.below && falling)
                {
                    anim.Play("ForceWalk");
                    falling = false;
                }
                else if (!controller.collisions.below && !falling)
                {
                    anim.Play("FallEntranceWalk");
                    falling = true;
                }
                yield return new WaitForEndOfFrame();
            }
        }

        StartCoroutine(_MoveToFallingAnimation());

        // The Tweener is returned so callers can chain or kill it. Killing it before completion
        // skips the OnComplete reset.
        return rb.DOMoveX(x, jumpDuration).SetEase(Ease.Linear).OnComplete(() =>
        {
            hideOrbs = false;
            anim.Play("Idle");
        });
    }

    /// <summary>
    /// Ends iron oyster mode. It stops the countdown first so it cannot call this again, then
    /// restores gravity, sprint speed, animation speed and jump velocity, and swaps back to the
    /// normal sprite.
    /// </summary>
    public void StopIronOyster()
    {
        Timing.KillCoroutines(ironOysterTimer);
        if (sliding)
        {
            StopSlideKick();
        }
        gravityMultiplier = 1;
        sprintSpeed = defaultSprintSpeed;
        anim.speed = 1;
        CancelAbilities();
        anim.SetBool("IronOyster", false);
        ironOyster = false;
        ironOysterPlayer.SetActive(false);
        sprite.enabled = true;
        maxJumpVelocity = defaultMaxJumpVelocity;
    }

    /// <summary>
    /// Starts or restarts iron oyster mode. Killing the previous timer means a repeat call resets
    /// the countdown instead of running two. maxJumpVelocity is multiplied here, but Update
    /// overwrites it every frame while the mode is active.
    /// </summary>
    public void IronOysterTest(float newGravityMultiplier)
    {
        Timing.KillCoroutines(ironOysterTimer);
        ironOyster = true;
        anim.SetBool("IronOyster", true);
        ironOysterPlayer.SetActive(true);
        gravityMultiplier = newGravityMultiplier;
        sprintSpeed = defaultSprintSpeed * .825f;
        anim.speed = 0.5f;
        maxJumpVelocity *= gravityMultiplier;

        if (swimming && currentCharacter == (int)Character.Pistachio)
        {
            playerSwim.SetupSpriteOnSwim();
        }

        // t gathers deltaTime only while input is enabled, so disabled-input time does not count.
        // The mode ends once more than 9 counted seconds have passed.
        float t = 0;
        IEnumerator<float> IronOysterCountdown()
        {
            while (t <= 9)
            {
                if (!PlayerInput.instance.inputDisabled)
                {
                    t += Time.deltaTime;
                }
                yield return Timing.WaitForOneFrame;
            }
            if (ironOyster)
            {
                StopIronOyster();
            }
        }

        // CancelWith ties the countdown to this GameObject, and the handle is kept so
        // StopIronOyster and later calls can kill it.
        ironOysterTimer = Timing.RunCoroutine(IronOysterCountdown().CancelWith(gameObject));
    }

    /// <summary>
    /// Smooths horizontal velocity toward the target. The smoothing time is 0.1 s grounded or 0.2 s
    /// airborne, multiplied by 1 normally, by 2 in iron oyster while swimming, and by 0.75 in iron
    /// oyster on land.
    /// </summary>
    public void SetVelocityX(float targetVelocityX)
    {
        float accTimeSpeedup = ironOyster ? 2f : 1f;

        if (ironOyster && !swimming)
        {
            accTimeSpeedup = 0.75f;
        }

        velocity.x = Mathf.SmoothDamp(velocity.x, targetVelocityX, ref velocityXSmoothing, controller.collisions.below ? accelerationTimeGrounded * accTimeSpeedup : accelerationTimeAirborne * accTimeSpeedup);

        // Against a flat wall, speed and smoothing state are zeroed so the player does not keep
        // pushing into it. Slopes and slope jumps keep their speed.
        if (controller.collisions.left || controller.collisions.right)
        {
            if (!jumpedOnSlope && controller.GetSlopeAngle(velocity, antiGravity) == 0)
            {
                velocity.x = 0;
                velocityXSmoothing = 0;
            }
        }
    }

    /// <summary>
    /// Under anti-gravity the player stands on what the controller reports as above, so this acts
    /// as the grounded check in that mode.
    /// </summary>
    public bool AntiGravityFloor()
    {
        return controller.collisions.above && antiGravity;
    }

    /// <summary>
    /// Only gravityDirection and the flag change here, and Update applies the flipped sign. During
    /// an air kick the sprite is also flipped and the kick effects are repositioned.
    /// </summary>
    public void EnableAntiGravity()
    {
        // Flip gravity
        gravityDirection = -1;
        antiGravity = true;
        if (airKicking)
        {
            sprite.flipX = !sprite.flipX;
            cardinalAbilities.SetKickEffectPositions(1);
        }
    }

    public void DisableAntiGravity()
    {
        gravityDirection = 1;
        antiGravity = false;
        if (airKicking)
        {
            cardinalAbilities.SetKickEffectPositions(1);
        }
    }

    /// <summary>
    /// Freezes the player in place. physicsDisabled makes Update return early, and velocity and
    /// facing are zeroed. The player is taken off any hook with rotation reset, abilities are
    /// optionally stopped, the animator is returned to Idle and the glide timer is refilled.
    /// </summary>
    public void DisablePlayer(bool stopAbilities = true)
    {
        physicsDisabled = true;
        faceDirection = 0;
        moveDirection = 0;
        velocity = Vector2.zero;

        if (onHook)
        {
            onHook = false;
            transform.rotation = Quaternion.Euler(0, 0, 0);
        }

        if (stopAbilities)
        {
            StopAbilities();
        }

        anim.SetFloat("MoveX", 0);
        anim.SetBool("Falling", false);

        anim.SetBool("Jumping", false);
        anim.SetBool("LongJumping", false);
        anim.SetBool("LongJumping", false);
        anim.SetBool("Crawling", false);

        anim.Play("Idle");
        sprite.flipX = false;
        glideTimer = timeGlide;

        pistachioAbilities.StopParticles();
    }

    /// <summary>
    /// Early exits come first, in priority order: dead, debug or disabled, frozen, time stopped,
    /// and plain swimming. Plain swimming only moves by the current velocity and skips gravity and
    /// clamps.
    /// </summary>
    void Update()
    {
        if (dead || debugEnabled || physicsDisabled)
        {
            if (climbing)
            {
                playerClimb.StopClimb();
            }
            return;
        }
        if (freezePlayer) return;

        if (Time.timeScale == 0)
        {
            AudioManager.instance.StopSound(SoundEffects.Player, "Sprint");
            return;
        }

        if (swimming && !ironOyster)
        {
            controller.Move(velocity * Time.deltaTime, false, 0, jumpedOnSlope, antiGravity);
            return;
        }
        else if (ironOyster)
        {
            // Iron oyster recomputes jump velocity every frame, so entering or leaving water
            // switches between the multiplied and default values.
            if (swimming)
            {
                maxJumpVelocity = defaultMaxJumpVelocity * gravityMultiplier;
            }
            else
            {
                maxJumpVelocity = defaultMaxJumpVelocity;
            }
        }

        // Slam cancel detection
        if (!InputControl.instance.vineStabDown)
        {
            if (!controller.collisions.below && !AntiGravityFloor() && currentCharacter == (int)Character.Pistachio)
            {
                if (PlayerInput.instance.CheckSlideInput(true))
                {
                    abilities.TriggerSecondAbility();
                }
                else if (parasolStabbing && !PlayerInput.instance.CheckSlideInput(false))
                {
                    abilities.CancelSecondAbility();
                }
            }
        }
        else if (directionalInput.y < 0 && currentCharacter == (int)Character.Pistachio && !parasolStabbing && !controller.collisions.below)
        {
            abilities.TriggerSecondAbility();
        }
        else if (directionalInput.y >= 0 && currentCharacter == (int)Character.Pistachio && parasolStabbing && !controller.collisions.above)
        {
            abilities.CancelSecondAbility();
        }

        // On a hook the player is held still, and only animations update.
        if (onHook)
        {
            velocity.x = 0;
            velocity.y = 0;
            playerUtils.UpdateAnimations();
            return;
        }

        ///////////////////////////////////////////////////////////
        // Actual movement code
        ///////////////////////////////////////////////////////////
        playerJump.UpdateLongJump();

        playerClimb.CheckClimb();

        if (!overwriteXVelocity && !dashing)
        {
            if (
            !sliding
            && !takingDamage
            && !climbing
            && !wallSliding
            && !wallJumping
            && !slamming
            && !homingAttacking
            )
            {
                float velocityX = Mathf.Abs(velocity.x);

                // actualSpeed jumps straight to moveSpeed unless the player is going faster than a
                // sprint-or-slower moveSpeed allows. In that case it eases down only on the
                // ground. For example, speed 14 with moveSpeed 6 at 60 fps drops by 20 / 60 ≈ 0.33
                // per frame.
                if (moveSpeed > sprintSpeed || ((moveSpeed <= sprintSpeed && actualSpeed <= sprintSpeed) || velocityX <= sprintSpeed))
                {
                    actualSpeed = moveSpeed;
                }
                else if (controller.collisions.below)
                {
                    actualSpeed = Mathf.MoveTowards(actualSpeed, moveSpeed, Time.deltaTime * decelerateRate);
                }

                // During a long jump with stored input, the player keeps moving in the facing
                // direction regardless of current stick input.
                float targetVelocity = (inputXOnLongJump != 0 && longJumping) ? faceDirection * actualSpeed : directionalInput.x * actualSpeed;

                // A slope jump restarts smoothing from zero and uses the airborne time directly,
                // bypassing the iron oyster factor and wall stop in SetVelocityX.
                if (jumpedOnSlope)
                {
                    velocityXSmoothing = 0;
                    velocity.x = Mathf.SmoothDamp(velocity.x, targetVelocity, ref velocityXSmoothing, accelerationTimeAirborne);
                }
                else
                {
                    SetVelocityX(targetVelocity);
                }
            }
            else if (sliding)
            {
                slideKick.SlideKickSlope();
            }
            else if (takingDamage)
            {
                velocity.x = knockbackSpeed * damageDir;
            }
            else if (slamming)
            {
                velocity.x = (controller.collisions.below || AntiGravityFloor()) ? 0 : directionalInput.x * BananaAbilities.slamSpeed;
            }
        }

        // The reset coroutine starts only once per drop to defaultSpeed or below. Going faster
        // again clears speedTimeout so a later drop can start it again.
        if (Mathf.Abs(velocity.x) <= defaultSpeed)
        {
            if (speedTimeout == 0)
            {
                speedTimeout = Time.time;
                StartCoroutine(playerUtils.ResetSpeed());
            }
        }
        else
        {
            speedTimeout = 0;
        }

        if (!climbing &&
            !dashing
            )
        {
            // Only the first matching case applies. Slamming doubles gravity, and an air kick
            // without iron oyster uses 1.2 × gravityMultiplier. Iron oyster uses 1.25 × for an air
            // kick on land, 0.8 × for an air kick in water, 0.8 × gravityMultiplier when swimming
            // and 1.5 × on land.
            if (!slamming && !ironOyster && !airKicking)
            {
                velocity.y += gravity * Time.deltaTime * gravityDirection;
            }
            else if (slamming)
            {
                velocity.y += gravity * Time.deltaTime * 2 * gravityDirection;
            }
            else if (airKicking && !ironOyster)
            {
                velocity.y += gravity * (gravityMultiplier * 0.6f) * Time.deltaTime * 2 * gravityDirection;
            }
            else if (airKicking && ironOyster && !swimming)
            {
                velocity.y += gravity * 1.25f * Time.deltaTime * gravityDirection;
            }
            else if (airKicking && ironOyster && swimming)
            {
                velocity.y += gravity * Time.deltaTime * 0.8f * gravityDirection;
            }
            else if (ironOyster && swimming)
            {
                velocity.y += gravity * (gravityMultiplier * 0.8f) * Time.deltaTime * gravityDirection;
            }
            else if (ironOyster && !swimming)
            {
                velocity.y += gravity * 1.5f * Time.deltaTime * gravityDirection;
            }
        }

        // Limits falling speed to the cap for the current state. Under anti-gravity the comparison
        // is mirrored, so upward speed is limited to the positive cap instead.
        if (!antiGravity)
        {
            if (!slamming && !airKicking && velocity.y < terminalVelocity)
            {
                velocity.y = terminalVelocity * gravityDirection;
            }
            else if (slamming && (velocity.y) < slamTerminalVelocity)
            {
                velocity.y = slamTerminalVelocity * gravityDirection;
            }
            else if (airKicking && velocity.y < airKickTerminalVelocity)
            {
                velocity.y = airKickTerminalVelocity * gravityDirection;
            }
        }
        else if ((!slamming && !airKicking) && velocity.y > -terminalVelocity)
        {
            velocity.y = terminalVelocity * gravityDirection;
        }
        else if (slamming && (velocity.y) > -slamTerminalVelocity)
        {
            velocity.y = slamTerminalVelocity * gravityDirection;
        }
        else if (airKicking && velocity.y > -airKickTerminalVelocity)
        {
            velocity.y = airKickTerminalVelocity * gravityDirection;
        }

        // Move is skipped when time is stopped.
        if (Time.timeScale > 0)
            controller.Move(velocity * Time.deltaTime, false, 0, jumpedOnSlope, antiGravity);

        playerUtils.UpdateAnimations();

        // Landing or hitting a ceiling zeroes vertical speed, except when sliding down a too-steep
        // slope. There, the slope normal's y times gravity is added back each frame so the slide
        // continues.
        if (controller.collisions.above || controller.collisions.below)
        {
            if (controller.collisions.slidingDownMaxSlope)
            {
                velocity.y += controller.collisions.slopeNormal.y * -gravity * Time.deltaTime;
            }
            else
            {
                velocity.y = 0;
            }
        }

        // On the first grounded frame with speed above moveSpeed, landing friction is applied
        // once. It is clamped so actualSpeed never goes below moveSpeed.
        if (controller.collisions.below)
        {
            if (actualSpeed > moveSpeed)
            {
                if (!landed)
                {
                    landed = true;
                    actualSpeed = Mathf.Clamp(actualSpeed - Time.deltaTime * frictionOnLand, moveSpeed, actualSpeed);
                }
            }
        }
        else if (!controller.collisions.below && landed)
        {
            landed = false;
        }

        spriteMethods.UpdateSprite();

        // jumpedOnSlope lasts one frame. It is cleared after Move and SetVelocityX have used it,
        // so it has to be set again on each frame that needs it.
        jumpedOnSlope = false;
    }
}
