/*
 * An enemy that either drifts down on a leaf at a constant vertical speed or walks along the
 * ground, turning at walls and ledges. Start picks the first mode from spawnWithLeaf, and landing
 * or a non-slam stomp drops the leaf and switches to walking. Movement can wait until the enemy is
 * first seen by the camera. Stomp, slide kick and Kill each fire the death event once before the
 * base handling runs.
 */
using UnityEngine;
using UnityEngine.Events;

// New and improved Leafly
public class LeaflyAINew : Enemy {
    [SerializeField] private UnityEvent OnLeaflyDeath;

    [SerializeField] private BoxCollider2D leafCollision;

    public ParticleSystem leafParticle;

    public bool spawnWithLeaf;
    public bool leafFloatWhenOnScreen = true;
    public bool beginMovementWhenOnScreen = true;
    private bool hasLeaf;
    private bool hasLoadedOntoScreen;
    private bool onDeathInvoked = false;

    /// <summary>
    /// Sign of the walk: -1 is left and +1 is right. It sets velocity.x, the sprite flip and which
    /// bottom corner the ledge ray uses.
    /// </summary>
    public float moveDirection = -1;
    /// <summary>
    /// While the leaf is held, this replaces velocity.y every frame, so the descent is linear: -1.5
    /// moves down 1.5 units per second.
    /// </summary>
    public float gravityWithLeaf = -1.5f;

    private float stompCooldown;
    private LayerMask ground;

    public override void Start () {
        base.Start ();
        ground = LayerMask.GetMask ("Ground", "Platforms", "Destructibles");
        if (spawnWithLeaf) {
            leafCollision.enabled = true;
            hasLeaf = true;
            anim.Play ("Fly");
        }

        if (moveSpeed == 0 && !spawnWithLeaf) {
            anim.Play ("Sleep");
        }

        // A leafless leafly is snapped to the ground and flagged as grounded before its first
        // Move.
        if (!spawnWithLeaf) {
            controller.collisions.below = true;
            spriteSquish.hitFloor = true;
            rb.PositionOnGround (mainCollision, (int) moveDirection);
        }

        // The leaf's box is the stomp target while it floats; DestroyLeaf hands that role back to
        // mainCollision.
        stompCollider = leafCollision;
    }

    /// <summary>
    /// Replays Fly when the object is re-enabled while it still carries its leaf.
    /// </summary>
    private void OnEnable () {
        if (spawnWithLeaf && hasLeaf) {
            anim.Play ("Fly");
        }
    }

    /// <summary>
    /// Switches to walking: the leaf box is turned off, the body becomes the stomp target and a -2
    /// downward push starts the fall. Sound and particles play only for a stomp (emitPtcl true),
    /// not for a quiet landing.
    /// </summary>
    private void DestroyLeaf (bool emitPtcl) {
        hasLeaf = false;
        leafCollision.enabled = false;
        anim.Play ("Walk");
        velocity.y = -2;
        stompCollider = mainCollision;
        if (emitPtcl) {
            AudioManager.instance.PlaySound (SoundEffects.Enemies, "LeafPoof");
            leafParticle.Emit (10);
        }
    }

    /// <summary>
    /// Casts 1.015 units down from the bottom corner on the moving side, inset 0.1. For example,
    /// when moving right it starts at bottomRight minus 0.1. It returns true if ground, a platform
    /// or a destructible is below.
    /// </summary>
    private bool RaycastForGroundInFront () {
        Vector2 rayPos;

        rayPos = moveDirection > 0 ? controller.raycastOrigins.bottomRight - Vector2.right * 0.1f : controller.raycastOrigins.bottomLeft + Vector2.right * 0.1f;

        var hit = Physics2D.Raycast (rayPos, Vector2.down, 1.015f, ground);

        Debug.DrawRay (rayPos, Vector2.down, Color.red);

        return hit;
    }

    /// <summary>
    /// Turning order is a wall on the left (go right), then a wall on the right (go left), then a
    /// ledge. A kicked leafly skips all of this.
    /// </summary>
    private void UpdateAnimationsAndMoveDirection () {
        if (!kicked) { // Check if we hit any walls
            if (controller.collisions.left) {
                moveDirection = 1;
            } else if (controller.collisions.right) {
                moveDirection = -1;
            } else { // Check if we can continue going forward
                bool groundInFront = RaycastForGroundInFront ();

                // Ledge reversal applies only to a grounded walker, so a falling or floating
                // leafly never turns in midair.
                if (!groundInFront && !hasLeaf && controller.collisions.below) {
                    moveDirection = -moveDirection;
                }
            }
            // Touching ground with the leaf drops it without the puff effect.
            if (hasLeaf && controller.collisions.below) {
                DestroyLeaf (false);
            }
            mainSprite.flipX = moveDirection > 0;

            if (!hasLeaf) {
                if (!controller.collisions.below && falling) {
                    anim.SetBool ("Falling", true);
                } else {
                    anim.SetBool ("Falling", false);
                }
            }
        }
    }

    /// <summary>
    /// onDeathInvoked makes the event fire at most once, even if more than one death path runs. The
    /// child KillArrow is removed at the same time.
    /// </summary>
    private void OnLeaflyDeathEvent () {
        if (OnLeaflyDeath != null && !onDeathInvoked && transform != null) {
            // if it is not null, and we have not invoked before, invoke it!
            onDeathInvoked = true;
            OnLeaflyDeath.Invoke ();
            var killArrow = transform.Find("KillArrow");
            if (killArrow != null) {
                Destroy(killArrow.gameObject);
            }
        }
    }

    /// <summary>
    /// With a leaf and no slam, the stomp only pops the leaf and the leafly survives. A slam, or a
    /// stomp with no leaf, kills it.
    /// </summary>
    public override void Stomp () {
        if (!dead) {
            stompCooldown = 0.15f;
            if (hasLeaf && !Player.instance.slamming) {
                DestroyLeaf (true);
            } else {
                if (hasLeaf) { // this means we are slamming
                    hasLeaf = false;
                }
                OnLeaflyDeathEvent ();
                base.Stomp ();
            }
        }
    }

    public override void SlideKicked () {
        OnLeaflyDeathEvent ();
        base.SlideKicked ();
    }

    public override void Kill () {
        OnLeaflyDeathEvent ();
        base.Kill ();
    }

    public override void Update () {
        base.Update ();
        RaycastForGroundInFront ();
        if (stompCooldown > 0) {
            stompCooldown -= Time.deltaTime;
        }
        // hasLoadedOntoScreen latches true once the enemy is visible (0.05 margin). A
        // spawned-with-leaf leafly that has leafFloatWhenOnScreen false passes at once.
        if (!hasLoadedOntoScreen) {
            if (hasLeaf || beginMovementWhenOnScreen) {
                hasLoadedOntoScreen = EnemyManager.instance.IsVisibleToCamera (rb.position, 0.05f) || !leafFloatWhenOnScreen && spawnWithLeaf;
            }
        }
        if (!beginMovementWhenOnScreen || hasLoadedOntoScreen) {
            UpdateAnimationsAndMoveDirection ();

            if (!kicked && !dead) {
                velocity.x = moveDirection * moveSpeed;
            }
            // Kicked leaflies keep their own velocity instead of the leaf's fixed descent.
            if (hasLeaf && !kicked) {
                velocity.y = gravityWithLeaf;
            }
            controller.Move (velocity * Time.deltaTime);
        }
    }
}
