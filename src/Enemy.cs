/*
 * Shared enemy behaviour, with virtual methods that subclasses can override. Start gathers sibling
 * components and copies gravity and terminal velocity from the player. Every trigger contact with
 * the player, an attack collider or a ViolastroBall runs TriggerTouched, which picks a stomp, a
 * kick, or damage to the player. Stomp and SlideKicked set the dead and kicked flags that Update
 * reads. Stomped enemies stop and may be removed by a delayed Kill, while kicked ones fly and spin
 * until they hit something and Kill runs. Kill acts only once, guarded by poofed.
 */
using System.Collections.Generic;
using MEC;
using UnityEngine;

[RequireComponent(typeof(SpriteSquish2D))]
public class Enemy : MonoBehaviour, IKillable {

    [Header("Main setup")]
    public bool hasGravity = true;
    /// <summary>
    /// When updateGravityFromEnemyScript is set, Update itself calls controller.Move with velocity;
    /// otherwise Update never moves the controller.
    /// </summary>
    public bool cannotBeKickedCanBeSlammed,
        canInteractWithGround = true,
        canBeKicked = true,
        canBeStomped = true,
        canHomingAttack = true,
        removeAfterStomp = true,
        environmentKills,
        updateGravityFromEnemyScript,
        hasTerminalVelocity = true,
        resetSpriteRotationOnStomp;
    [Header("Other")]
    public float moveSpeed;
    public int deathParticleEmit = 11;
    public ParticleSystem stompParticle, deathParticle;
    public BoxCollider2D mainCollision;
    [HideInInspector]
    public BoxCollider2D stompCollider;
    [HideInInspector]
    public bool dead, kicked, poofed, falling;
    
    [HideInInspector]
    public float gravity, terminalVelocity;
    [HideInInspector]
    public Animator anim;
    [HideInInspector]
    public Rigidbody2D rb;
    [HideInInspector]
    public DamageTrigger dmgTrigger;
    [HideInInspector]
    public Controller2D controller;
    [HideInInspector]
    public SpriteRenderer mainSprite;
    [HideInInspector]
    public Player player;
    [HideInInspector]
    public SpriteSquish2D spriteSquish;
    [HideInInspector]
    public Transform kickObject;
    [HideInInspector]
    public Vector2 velocity;

    private float kickRotation, timeSinceKick;
    private bool paused;
    private int kickDir;

    public virtual void Start() {
        rb = GetComponent<Rigidbody2D>();
        dmgTrigger = GetComponent<DamageTrigger>();
        controller = GetComponent<Controller2D>();
        mainSprite = GetComponentInChildren<SpriteRenderer>();
        anim = GetComponentInChildren<Animator>();
        player = Player.instance;
        // Copied once, so later changes to the player's values do not reach this enemy.
        terminalVelocity = player.terminalVelocity;
        gravity = player.gravity;

        spriteSquish = GetComponent<SpriteSquish2D>();

        if (spriteSquish == null)
            spriteSquish = gameObject.AddComponent<SpriteSquish2D>();

        if (controller)
            controller.UpdateRaycastOrigins();

        if (spriteSquish.sprite == null)
            spriteSquish.sprite = mainSprite.transform;
        if (spriteSquish.controller == null)
            spriteSquish.controller = controller;

        // kickObject defaults to the sprite; it is the transform that spins after a kick.
        if (kickObject == null)
            kickObject = mainSprite.transform;
    }

    /// <summary>
    /// Kicked enemies count as dead here, even though dead itself is not set until Kill.
    /// </summary>
    public bool IsDead() {
        return dead || kicked;
    }

    public bool EnvironmentKills() {
        return environmentKills;
    }

    public bool CanHomingAttack() {
        return canHomingAttack;
    }

    IEnumerator<float> RemoveAfterStomp() {
        yield return Timing.WaitForSeconds(0.5f);
        Kill();
    }

    /// <summary>
    /// Hides the sprite and collider, emits deathParticleEmit particles and destroys the object one
    /// second later. The poofed check turns repeat calls into no-ops, and it lets Kill still run
    /// after Stomp has set dead.
    /// </summary>
    public virtual void Kill() {
        if (!poofed) {
            poofed = true;
            dead = true;

            mainSprite.transform.localRotation = Quaternion.Euler(0, 0, 0);
            mainSprite.enabled = false;
            mainCollision.enabled = false;
            deathParticle.Emit(deathParticleEmit);

            AudioManager.instance.PlaySoundAtPoint(SoundEffects.Objects, "Poof", rb.position, null);

            Destroy(gameObject, 1);
        }
    }

    /// <summary>
    /// Only the first stomp counts. CancelWith ties the removal coroutine to this object, so it
    /// stops if the object is destroyed first.
    /// </summary>
    public virtual void Stomp() {
        if (!dead) {
            dead = true;
            anim.Play("Stomped");
            stompParticle.Play();

            SpriteSquishing.SquishSpriteOnStomp(spriteSquish.sprite.transform);

            // Stop move
            velocity.x = 0;
            velocity.y = 0;

            AudioManager.instance.PlaySound(SoundEffects.Enemies, "Stomp", false, 0, 1);

            if (resetSpriteRotationOnStomp) {
                mainSprite.transform.rotation = Quaternion.Euler(0, 0, 0);
            }
            if (removeAfterStomp)
                Timing.RunCoroutine(RemoveAfterStomp().CancelWith(gameObject));
        }
    }
    public virtual void SlideKicked() {
        if (!kicked) {
            kicked = true;

            anim.Play("Kicked");

            timeSinceKick = 0;
            AudioManager.instance.PlaySound(SoundEffects.Player, "SlideKickDamage");
            player.SlidePow();
            player.SlidePause();

            // The kick goes away from the player: with the enemy at x 5 and the player at x 3,
            // kickDir is 1 and the launch is (17.5, 10).
            kickDir = (int)Mathf.Sign(rb.position.x - player.rb.position.x);

            velocity.y = 10;
            velocity.x = 17.5f * kickDir;
            moveSpeed = 0;

            // Takes the EnemyBoundaries layer out of the collision mask, so those boundaries no
            // longer stop the kicked enemy.
            controller.collisionMask -= LayerMask.GetMask("EnemyBoundaries");
        }
    }

    /// <summary>
    /// Compares the player's centre minus a quarter of its collider height (half the extents) with
    /// this enemy's top. For a ViolastroBall, the ball's bottom (centre minus radius) must instead
    /// be above the enemy's centre.
    /// </summary>
    bool PlayerAbove(bool isViolastroBall, Collider2D collision) {
        if (stompCollider == null) {
            stompCollider = mainCollision;
        }
        float ourTop = rb.position.y + stompCollider.bounds.extents.y + stompCollider.offset.y;

        if (isViolastroBall)
            return collision.GetComponent<Rigidbody2D>().position.y - collision.GetComponent<CircleCollider2D>().radius > rb.position.y;
        return player.rb.position.y - (player.regularCollision.bounds.extents.y * 0.5f) > ourTop;
    }

    /// <summary>
    /// Checks run in order. First comes a stomp from above while the player falls or glides, is
    /// neither homing attacking nor air kicking, and no attack is running. Then comes a kick when
    /// an attack is running or a ViolastroBall hits. Last comes damage to the player. Each
    /// successful branch returns, so one contact never does two of these.
    /// </summary>
    public virtual void TriggerTouched(Collider2D collision) {
        bool isViolastroBall = collision.CompareTag("ViolastroBall");
        if ((collision.CompareTag("Player") || collision.CompareTag("AttackCollision")) | isViolastroBall) {
            if (!dead && !kicked && !player.takingDamage) {
                bool isAttacked = EnemyManager.instance.IsAttacked();
                if (canBeStomped && !player.dead && !isAttacked) {
                    if (PlayerAbove(isViolastroBall, collision)) {
                        if (((player.velocity.y <= 0 || player.gliding) | isViolastroBall)
                            && !player.homingAttacking && !player.airKicking) {
                            if (!isViolastroBall) {
                                player.Bounce(0, false);
                            }
                            Stomp();
                            return;
                        }
                    }
                }
                // Enemies flagged cannotBeKickedCanBeSlammed are still kicked when the collider
                // named StompCollider touches them during an attack.
                bool slammedState = cannotBeKickedCanBeSlammed && collision.name.CompareTo("StompCollider") == 0;
                if ((canBeKicked && (isAttacked || isViolastroBall)) || (slammedState && isAttacked)) {
                    SlideKicked();
                    return;
                }

                // Damage applies only when the player's y is below this enemy's y plus its scale
                // height, so a player well above it is not hurt.
                if (Player.instance.transform.position.y < rb.position.y + transform.localScale.y) {
                    dmgTrigger.TakeDamage(collision, true);
                }
            }
        }
    }


    void OnTriggerEnter2D(Collider2D collision) {
        TriggerTouched(collision);
    }

    void OnTriggerStay2D(Collider2D collision) {
        TriggerTouched(collision);
    }


    /// <summary>
    /// Touching floor or ceiling resets vertical speed. Kicked enemies, enemies that ignore the
    /// ground, and enemies sliding down a too-steep slope are the exceptions; the sliding ones
    /// instead gain speed along the slope normal. Gravity is then added every frame, and
    /// terminalVelocity acts as a lower bound on velocity.y.
    /// </summary>
    public virtual void UpdateGravity() {
        if ((controller.collisions.above || controller.collisions.below) && !kicked && canInteractWithGround) {
            if (controller.collisions.slidingDownMaxSlope) {
                velocity.y += controller.collisions.slopeNormal.y * -gravity * Time.deltaTime;
            }
            else {
                velocity.y = 0;
            }
        }
        velocity.y += gravity * Time.deltaTime;
        if (hasTerminalVelocity && velocity.y < terminalVelocity) {
            velocity.y = terminalVelocity;
        }
    }

    /// <summary>
    /// Collisions in the first 0.15 seconds are ignored, so a kick that starts in contact with
    /// something does not end at once; after that, any contact runs Kill. Otherwise
    /// DestroyEnemyWhenOffscreen is called. The kick object turns 1050 degrees a second, in a
    /// direction set by -kickDir.
    /// </summary>
    public virtual void UpdateKickMovement() {
        timeSinceKick += Time.deltaTime;
        if ((controller.collisions.below || controller.collisions.above || controller.collisions.left || controller.collisions.right)
            && timeSinceKick >= 0.15f)
            Kill();
        else
            EnemyManager.DestroyEnemyWhenOffscreen(gameObject);

        if (!dead) {
            kickObject.rotation = Quaternion.Euler(0, 0, kickRotation * -kickDir);
            kickRotation += Time.deltaTime * 1050;
        }
    }

    /// <summary>
    /// Acts only when EnemyManager.pauseEnemies changes, freezing or resuming the animator.
    /// </summary>
    public virtual void CheckIfPaused() {
        if (!paused && EnemyManager.instance.pauseEnemies) {
            paused = true;
            anim.speed = 0;
        }
        else if (paused && !EnemyManager.instance.pauseEnemies) {
            paused = false;
            anim.speed = 1;
        }
    }

    /// <summary>
    /// The pause check and sprite squish run even while paused. Gravity still runs for dead
    /// enemies, but the dead return skips kick and movement updates. Kicked enemies are not dead
    /// until Kill, so they keep flying.
    /// </summary>
    public virtual void Update() {
        CheckIfPaused();
        spriteSquish.UpdateSprite();

        if (paused) return;

        if (hasGravity)
            UpdateGravity();

        if (dead) 
            return;
        if (kicked)
            UpdateKickMovement();
        if (updateGravityFromEnemyScript && hasGravity)
            controller.Move(velocity * Time.deltaTime);

        falling = spriteSquish.falling;
    }
}
