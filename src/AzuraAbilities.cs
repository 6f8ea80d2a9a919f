/*
 * Gives Azura two abilities: a timed horizontal water-jet dash and a homing attack that arcs the
 * player into a locked-on enemy and bounces off it. Update runs every frame: while airborne it
 * picks the nearest reachable enemy in front, parks a marker on it, and drives the active dash.
 * TriggerAbility and TriggerSecondAbility start the two moves; the homing attack then runs as MEC
 * coroutines that move the transform directly until a hit or a cancel. Most state lives on the
 * shared Player: its flags stop one move from starting during the other, and the cooldown and
 * landing checks make them available again.
 */
using System.Collections.Generic;
using DG.Tweening;
using MEC;
using UnityEngine;

public class AzuraAbilities : PlayerAbilities
{
    #region Serialized
    [SerializeField] GameObject waterJet;
    [SerializeField] GameObject homingAttackTarget;
    [SerializeField] GameObject squareParticleObject;
    [SerializeField] ParticleSystem bubbles;
    [SerializeField] LayerMask homingAttackRaycastLayers;
    [SerializeField] LayerMask enemyLayer;
    #endregion
    #region Private
    Player player;
    Animator waterAnim;
    SpriteRenderer waterJetSprite;
    /// <summary>
    /// Dash length in seconds; with dashSpeed 15 an uncontested dash covers about 15 × 0.45 ≈ 6.75
    /// units.
    /// </summary>
    float timeDashing = 0.45f;
    float dashSpeed = 15;
    float homingAttackSpeed = 25;
    float homingAttackRange = 10;
    float homingAttackUpwardsRange = 3;
    float homingAttackCooldown = 0.15f;
    /// <summary>
    /// Counts down in Update after each homing attack; both moves are refused until it reaches
    /// zero.
    /// </summary>
    float homingCooldownTimer;
    float dashDir;
    float dashTime;
    /// <summary>
    /// Starts 0.1 s longer than dashTime, so player.dashBurst stays set briefly after a full-length
    /// dash ends.
    /// </summary>
    float dashBurstTime;
    float dashVelocity;
    /// <summary>
    /// Current lock-on target; it persists between frames and is cleared by StopDash,
    /// RemoveIfClosest or the end of a homing attack.
    /// </summary>
    Transform closest;
    Transform effectsContainer;
    /// <summary>
    /// Inactive copy of the marker, used by Update to rebuild homingAttackTarget when that object
    /// has been destroyed along with an enemy.
    /// </summary>
    GameObject spareHomingAttackTarget;
    ParticleSystemRenderer bubbleRenderer;
    /// <summary>
    /// Four edge emitters outlining the lock-on box; indices 0 and 1 are the horizontal edges, 2
    /// and 3 the vertical ones.
    /// </summary>
    ParticleSystem[] homingRangeParticles;
    #endregion

    void Start()
    {
        player = GetComponent<Player>();
        waterAnim = waterJet.GetComponent<Animator>();
        waterJetSprite = waterJet.GetComponent<SpriteRenderer>();
        bubbleRenderer = bubbles.GetComponent<ParticleSystemRenderer>();
        // The marker's original parent; DisableTarget returns the marker here after it has been
        // parented to an enemy.
        effectsContainer = homingAttackTarget.transform.parent;
        spareHomingAttackTarget = Instantiate(homingAttackTarget, effectsContainer);
        spareHomingAttackTarget.SetActive(false);
        GenerateHomingAttackVisualHitbox();
    }

    /// <summary>
    /// Builds a particle outline of the lock-on box (2 × homingAttackRange wide, 2 ×
    /// homingAttackUpwardsRange tall), placed around the player's position at Start.
    /// </summary>
    void GenerateHomingAttackVisualHitbox()
    {
        var parent = squareParticleObject.transform.parent;
        var topLeftSquare = Instantiate(squareParticleObject, parent).GetComponent<ParticleSystem>();
        topLeftSquare.transform.position = transform.position + Vector3.up * homingAttackUpwardsRange;
        ParticleSystem.ShapeModule shape = topLeftSquare.shape;
        shape.scale = new Vector3(homingAttackRange * 2f, 0.1f);
        ParticleSystem.EmissionModule emission = topLeftSquare.emission;
        // Scales the prefab's constant emission rate by the strip length to keep particle density
        // per unit even; with range 10 the rate is multiplied by 20.
        emission.rateOverTime = new ParticleSystem.MinMaxCurve(emission.rateOverTime.constant * (homingAttackRange * 2f));
        // Cloned from the already configured top strip, so it keeps the 20-unit shape and scaled
        // emission and only needs moving down.
        var bottomLeftSquare = Instantiate(topLeftSquare, parent).GetComponent<ParticleSystem>();
        bottomLeftSquare.transform.position = transform.position - Vector3.up * homingAttackUpwardsRange;
        var centerLeftSquare = Instantiate(squareParticleObject, parent).GetComponent<ParticleSystem>();
        centerLeftSquare.transform.position = transform.position - Vector3.right * homingAttackRange;
        shape = centerLeftSquare.shape;
        shape.scale = new Vector3(0.1f, homingAttackUpwardsRange * 2f);
        emission = centerLeftSquare.emission;
        // Vertical strips are 2 × 3 = 6 units long, so their rate is multiplied by 6.
        emission.rateOverTime = new ParticleSystem.MinMaxCurve(emission.rateOverTime.constant * (homingAttackUpwardsRange * 2));
        var centerRightSquare = Instantiate(centerLeftSquare.gameObject, parent).GetComponent<ParticleSystem>();
        centerRightSquare.transform.position = transform.position + Vector3.right * homingAttackRange;
        homingRangeParticles = new ParticleSystem[] {topLeftSquare, bottomLeftSquare, centerLeftSquare, centerRightSquare};
    }

    void SetHomingRangeParticles(bool enable)
    {
        for (int i = 0; i < homingRangeParticles.Length; i++)
        {
            if (enable)
            {
                homingRangeParticles[i].Play();
                // The horizontal edges are longer than the vertical ones, so they get a bigger
                // initial burst.
                if (i == 0 || i == 1)
                    homingRangeParticles[i].Emit(75);
                else
                    homingRangeParticles[i].Emit(14);
            }
            else
                homingRangeParticles[i].Stop();
        }
    }

    /// <summary>
    /// Puts the jet on the side opposite the sprite's facing and one sorting order below the
    /// player, so it draws behind.
    /// </summary>
    void SetJetPosition()
    {
        float xPos = !player.sprite.flipX ? -1.5f : 1.5f;
        waterJetSprite.flipX = player.sprite.flipX;
        waterJetSprite.sortingLayerName = player.sprite.sortingLayerName;
        waterJetSprite.sortingOrder = player.sprite.sortingOrder - 1;
        waterJet.transform.localPosition = new Vector2(xPos, 0f);
    }

    /// <summary>
    /// Casts short rays down from both bottom corners of the collider. A hit only counts if its
    /// collider is not platform-tagged, so a dash can still start just above a platform.
    /// </summary>
    bool CheckBelow()
    {
        float originX = player.rb.position.x;
        float vertOffset = player.rb.position.y - player.regularCollision.offset.y;
        float vertRayLen = 0.15f;

        RaycastHit2D rayCastRight = Physics2D.Raycast(
            new Vector2(originX + player.regularCollision.bounds.extents.x, vertOffset - player.regularCollision.bounds.extents.y),
            Vector2.down, vertRayLen, player.collisionLayer);

        RaycastHit2D rayCastLeft = Physics2D.Raycast(
            new Vector2(originX - player.regularCollision.bounds.extents.x, vertOffset - player.regularCollision.bounds.extents.y),
            Vector2.down, vertRayLen, player.collisionLayer);

        // RaycastHit2D converts implicitly to bool, true when the ray hit something.
        if (rayCastRight && !Controller2D.IsPlatformTag(rayCastRight))
            return rayCastRight;
        return rayCastLeft && !Controller2D.IsPlatformTag(rayCastLeft);
    }

    /// <summary>
    /// Starts a dash only when airborne, not on a wall or ceiling, not already in a homing attack
    /// or climbing, with a dash charge and no cooldown, and with no wall directly ahead.
    /// </summary>
    void Dash()
    {
        if (player.dead || player.dashing) return;
        dashDir = player.faceDirection;
        if (!player.homingAttacking && !player.climbing && player.canDash && 
            !player.controller.collisions.left && !player.controller.collisions.right &&
            homingCooldownTimer <= 0 && !player.controller.collisions.above && !CheckBelow() && !DashRaycast())
        {
            if (player.longJumping)
                player.main["StopLongJump"]();
            if (player.crawling)
                player.playerCrawl.StopCrawl();

            // Keeps the vertical stick input as the initial vertical speed; Update then replaces
            // it every frame with input × 5.
            player.velocity.y = player.directionalInput.y;
            player.velocity.x = player.moveDirection * dashSpeed;

            player.ResetCollider();
            CharacterSwapUI.instance.OnAbilityUsed();
            player.playerUtils.CheckForCeilings();

            player.dashing = true;
            player.dashBurst = true;
            player.canDash = false;
            player.anim.SetBool("Dashing", true);
            player.anim.Play("Azura_Dash");
            AudioManager.instance.PlaySound(SoundEffects.Player, "Dash", false, 0f, 1f);

            SetJetPosition();
            waterJet.SetActive(true);
            waterAnim.Play("Start");

            // Update writes this into player.velocity.x every frame, so it governs the dash after
            // the first frame.
            dashVelocity = dashSpeed * dashDir;

            dashTime = timeDashing;
            dashBurstTime = timeDashing + 0.1f;
            // Rock collisions stay off for the whole dash and are turned back on in StopDash.
            BreakableRock.SetRockCollisionsActive(false);
        }
    }

    /// <summary>
    /// Passing false keeps the current lock-on target and marker.
    /// </summary>
    void StopDash(bool resetHoming = true)
    {
        if (player.dashing && !player.homingAttacking)
        {
            if (waterJet.activeInHierarchy)
                waterAnim.Play("End");

            // Restores sprint speed if sprint is held on land, or if swimming with ironOyster.
            if ((PlayerInput.instance.CheckSprintInput(true) && !player.swimming) || (player.swimming && player.ironOyster))
                player.moveSpeed = player.sprintSpeed;

            player.dashing = false;
            player.anim.SetBool("Dashing", false);
            BreakableRock.SetRockCollisionsActive(true);
            if (resetHoming)
            {
                closest = null;
                DisableTarget();
            }
        }
    }

    /// <summary>
    /// Looks ahead from the top and bottom front corners by twice this frame's horizontal travel;
    /// at 15 units/s and a 0.02 s frame that is 0.6 units. Used to refuse a dash into a wall and to
    /// end one on contact.
    /// </summary>
    bool DashRaycast()
    {
        float xDelta = 2 * Mathf.Abs(player.velocity.x * Time.deltaTime);
        float originX = dashDir > 0 ? player.controller.raycastOrigins.topRight.x : player.controller.raycastOrigins.topLeft.x;
        Vector2 topOrigin = new Vector2(originX, player.controller.raycastOrigins.topLeft.y);
        RaycastHit2D top = Physics2D.Raycast(topOrigin,
            Vector2.right * dashDir, xDelta, player.collisionLayer);
        Vector2 bottomOrigin = new Vector2(originX, player.controller.raycastOrigins.bottomLeft.y);
        RaycastHit2D bottom = Physics2D.Raycast(bottomOrigin,
            Vector2.right * dashDir, xDelta, player.collisionLayer);

        Debug.DrawRay(topOrigin, Vector2.right * player.moveDirection * xDelta, Color.yellow);
        Debug.DrawRay(bottomOrigin, Vector2.right * player.moveDirection * xDelta, Color.yellow);

        return top || bottom;
    }

    /// <summary>
    /// Spawns a fading copy of the player's current sprite every 0.04 s while the homing attack
    /// runs; each fades over 0.3 s and is destroyed at 0.35 s, so about nine exist at once.
    /// </summary>
    IEnumerator<float> _HomingAttackTrail()
    {
        yield return Timing.WaitForOneFrame;

        while (player.homingAttacking)
        {
            var image = new GameObject("Homing attack trail") { transform = { position = transform.position } }.AddComponent<SpriteRenderer>();
            image.sprite = player.sprite.sprite;
            image.color = new Color(1f, 1f, 1f, 0.9f);
            image.sortingLayerName = player.sprite.sortingLayerName;
            image.DOColor(new Color(1f, 1f, 1f, 0f), 0.3f).SetEase(Ease.InOutBounce);
            Destroy(image.gameObject, 0.35f);

            yield return Timing.WaitForSeconds(0.04f);
        }
    }

    bool CheckForSpaceAtEnemyPosition(Vector2 enemyPosition)
    {
        float xRange = player.regularCollision.bounds.extents.x;
        float yRange = player.regularCollision.bounds.extents.y * 0.5f;

        RaycastHit2D left = Physics2D.Raycast(enemyPosition, Vector2.left, xRange, homingAttackRaycastLayers);
        RaycastHit2D right = Physics2D.Raycast(enemyPosition, Vector2.right, xRange, homingAttackRaycastLayers);
        RaycastHit2D up = Physics2D.Raycast(enemyPosition, Vector2.up, yRange, homingAttackRaycastLayers);
        RaycastHit2D down = Physics2D.Raycast(enemyPosition, Vector2.down, yRange, homingAttackRaycastLayers);

        if (left && !Controller2D.IsPlatformTag(left))
            return true;

        if (right && !Controller2D.IsPlatformTag(right))
            return true;

        if (up && !Controller2D.IsPlatformTag(up))
            return true;

        if (down)
        {
            Controller2D.IsPlatformTag(down);
            return true;
        }

        return true;
    }

    /// <summary>
    /// Moves the player by a lerp toward the enemy's live position, adding a sine arc along the
    /// gravity direction. The move ends on reaching t = 1, coming within 0.5 units, the enemy being
    /// destroyed, or a character swap; only the last two count as cancels.
    /// </summary>
    IEnumerator<float> _HomingAttack(GameObject enemy, IKillable killable, bool canSwapOnEnd)
    {
        Vector2 start = transform.position;
        Vector2 realPosition = start;
        Vector2 position = start;
        float t = 0.0f;
        float dist = Vector2.Distance(transform.position, enemy.transform.position);
        bool homingAttackCancelled = false;
        // The instance canSwap is saved here and restored at the end; the static canSwapCharacter
        // instead gets the value HomingAttack captured before the attack.
        bool canSwapAfter = player.canSwap;
        
        AudioManager.instance.PlaySound(SoundEffects.Player, "HomingAttack", false, 0f, 1f);

        player.canSwap = false;
        bubbleRenderer.sortingLayerName = player.swimming ? "BehindGround" : "ParticlesMain";
        bubbles.Play();
        CameraController.instance.followX = true;

        const float arcStart = 0.1f;
        const float arcFinish = Mathf.PI;

        // A destroyed enemy GameObject evaluates to false here, which stops the loop.
        while ((t < 1f) && enemy && Player.currentCharacter == (int)Character.Azura && Vector2.Distance(transform.position, enemy.transform.position) > 0.5f)
        {
            var enemyPos = (Vector2)enemy.transform.position;

            if(!CheckForSpaceAtEnemyPosition(enemyPos))
            {   
                transform.position = realPosition;
                homingAttackCancelled = true;
                break;
            }

            // Clamping starts the arc at sin(0.1) instead of zero; the arc offset peaks at 1.5
            // units when t = 0.5 and returns near zero at t = 1.
            float arcVal = Mathf.Clamp(t * arcFinish, arcStart, arcFinish);
            Vector2 arc = Vector2.up * player.gravityDirection * Mathf.Sin(arcVal) * 1.5f;
            realPosition = Vector2.Lerp(start, enemyPos, t);
            position = realPosition + arc;
            transform.position = position;

            // Dividing by the starting distance makes travel time about dist / 25 seconds; an
            // enemy 10 units away is reached in roughly 0.4 s.
            t += Time.deltaTime * homingAttackSpeed * (1 / dist);

            CameraController.instance.SetY(false);

            yield return Timing.WaitForOneFrame;
        }

        // Unity's overloaded == also treats a destroyed object as null.
        if (enemy == null)
            homingAttackCancelled = true;
        else if (Player.currentCharacter != (int)Character.Azura)
        {
            homingAttackCancelled = true;
            player.velocity.y = 0;
        }

        bubbles.Stop();
        player.playerUtils.CheckForCeilings();

        Player.canSwapCharacter = canSwapOnEnd;

        if (!homingAttackCancelled)
        {
            CameraController.instance.RippleEffect();
            CameraController.instance.ShakeCamera(0.4f, 0.275f);
            killable.Kill();
            // A successful hit kills the enemy, bounces the player at full jump speed in the
            // gravity direction and recharges both abilities.
            player.velocity.y = player.maxJumpVelocity * player.gravityDirection;
            player.forceBounceVelocity = true;
            CharacterSwapUI.instance.OnBounce();
            player.RechargeAbilities();
            player.homingAttacked = true;
            player.anim.Play("HomingAttack_Jump");
            player.anim.SetBool("Jumping", true);
        }
        else
        {
            player.anim.Play("Fall");
        }
        CameraController.instance.followX = false;
        player.takingDamage = false;
        player.homingAttacking = false;
        player.canHomingAttack = false;
        player.homingAttackJumped = true;
        player.canSwap = canSwapAfter;
        // Sets the homing cooldown, so neither move can start again until it has run out.
        homingCooldownTimer = homingAttackCooldown;
        closest = null;
    }

    /// <summary>
    /// Casts two rays, 0.5 units above and below the player's body, toward matching points on the
    /// target; returns true when either hits the obstacle layers, meaning line of sight is blocked.
    /// </summary>
    bool HomingAttackRaycast(Vector2 pos, float length)
    {
        const float offsetY = 0.5f;
        var originTop = player.rb.position + Vector2.up * offsetY;
        var originBottom = player.rb.position - Vector2.up * offsetY;
        var targetTop = (pos + Vector2.up * offsetY - originTop).normalized;
        var targetBottom = (pos - Vector2.up * offsetY - originBottom).normalized;

        var top = Physics2D.Raycast(originTop, targetTop, length, homingAttackRaycastLayers);
        var bottom = Physics2D.Raycast(originBottom, targetBottom, length, homingAttackRaycastLayers);

        Debug.DrawRay(originTop, targetTop * length, Color.red);
        Debug.DrawRay(originBottom, targetBottom * length, Color.red);

        return top || bottom;
    }

    /// <summary>
    /// SetParent keeps world scale by default, so localScale is reset to undo any scaling picked up
    /// from the enemy it was attached to.
    /// </summary>
    void DisableTarget()
    {
        homingAttackTarget.SetActive(false);
        homingAttackTarget.transform.SetParent(effectsContainer);
        homingAttackTarget.transform.localPosition = Vector2.zero;
        homingAttackTarget.transform.localScale = Vector2.one;
    }

    /// <summary>
    /// True only while airborne, alive, not hurt, not dashing or climbing, off cooldown, and before
    /// the homing attack has been used this airtime.
    /// </summary>
    public bool GetHomingAttackConditions() => 
        !player.homingAttacking && !player.dead && 
        !player.takingDamage && !player.controller.collisions.below && !player.homingAttacked &&
        homingCooldownTimer <= 0 && !player.climbing && !player.dashing;


    void HomingAttack()
    {
        if (GetHomingAttackConditions() && closest != null)
        {
            if (player.dashing)
                StopDash(false);

            if(enemyToKill != null && !enemyToKill.IsDead())
            {
                var previousSwap = Player.canSwapCharacter;
                player.anim.Play("HomingAttack_Intro");
                player.homingAttacking = true;
                player.takingDamage = true;
                Player.canSwapCharacter = false;
                player.homingAttacked = true;
                // CancelWith stops both coroutines if this GameObject is destroyed.
                Timing.RunCoroutine(_HomingAttack(closest.gameObject, enemyToKill, previousSwap).CancelWith(gameObject));
                Timing.RunCoroutine(_HomingAttackTrail().CancelWith(gameObject));
            }
        }
    }

    /// <summary>
    /// Caches each collider's IKillable lookup, including null results, so GetComponent runs once
    /// per enemy object.
    /// </summary>
    Dictionary<GameObject, IKillable> cachedEnemies = new Dictionary<GameObject, IKillable>();
    IKillable enemyToKill;
    /// <summary>
    /// Scans a circle of homingAttackRange for enemies on the side the player faces. A candidate
    /// must lie inside the range × upwards-range box, have clear line of sight and be killable,
    /// alive and targetable; the nearest such enemy becomes closest.
    /// </summary>
    void GetClosestEnemy()
    {
        void RemoveIfClosest(Transform enemy)
        {
            if (closest == enemy)
            {
                DisableTarget();
                closest = null;
            }
        }

        // Starts one unit past the circle radius, so the first valid candidate always wins and
        // later ones must be nearer.
        float distance = homingAttackRange + 1;
        var hitColliders = Physics2D.OverlapCircleAll(transform.position, homingAttackRange, enemyLayer);
        for (int i = 0; i < hitColliders.Length; i++)
        {
            // Mathf.Sign returns 1 for zero, so an enemy exactly level in x counts as on the
            // right.
            if (Mathf.Sign(hitColliders[i].transform.position.x - transform.position.x) == player.faceDirection)
            {
                float enemyDistance = Vector2.Distance(transform.position, hitColliders[i].transform.position);
                float xDistance = Mathf.Abs(transform.position.x - hitColliders[i].transform.position.x);
                float yDistance = Mathf.Abs(transform.position.y - hitColliders[i].transform.position.y);

                if (enemyDistance < distance && xDistance < homingAttackRange && yDistance < homingAttackUpwardsRange)
                {
                    if (HomingAttackRaycast(hitColliders[i].transform.position, enemyDistance) || !CheckForSpaceAtEnemyPosition(hitColliders[i].transform.position))
                    {
                        RemoveIfClosest(hitColliders[i].transform);
                        continue;
                    }
                    var killable = cachedEnemies.ContainsKey(hitColliders[i].gameObject) ?
                        cachedEnemies[hitColliders[i].gameObject] : (IKillable)hitColliders[i].GetComponent(typeof(IKillable));
                    cachedEnemies[hitColliders[i].gameObject] = killable;
                    if (killable != null)
                    {
                        if (!killable.IsDead() && killable.CanHomingAttack())
                        {
                            closest = hitColliders[i].transform;
                            enemyToKill = killable;
                            distance = enemyDistance;
                        }
                        else
                        {
                            if (closest == hitColliders[i].transform)
                                RemoveIfClosest(hitColliders[i].transform);
                        }
                    }
                }
            }
            else
                RemoveIfClosest(hitColliders[i].transform);
        }

        // Attaches the marker and plays the lock-on sound only when the target changes, not on
        // every frame it stays locked.
        if (closest != null && homingAttackTarget.transform.parent != closest && enemyToKill != null && !enemyToKill.IsDead())
        {
            homingAttackTarget.transform.SetParent(closest);
            homingAttackTarget.transform.localPosition = Vector2.zero;
            homingAttackTarget.SetActive(true);
            AudioManager.instance.PlaySound(SoundEffects.Player, "HomingAttackLockOn", false, 0f, 1f);
        }
        else if (closest && enemyToKill.IsDead())
            DisableTarget();
    }

    /// <summary>
    /// Each frame: counts down the cooldown, restores the marker, refreshes homing on landing,
    /// searches for targets while airborne, and steers or ends an active dash.
    /// </summary>
    void Update()
    {
        if (homingCooldownTimer > 0)
            homingCooldownTimer -= Time.deltaTime;

        // The marker goes with a locked-on enemy that is destroyed by other means: a copy of the spare takes its place
        if (!homingAttackTarget)
            homingAttackTarget = Instantiate(spareHomingAttackTarget, effectsContainer);

        if (Player.currentCharacter == (int)Character.Azura)
        {
            bool conditions = GetHomingAttackConditions();

            // Hides the marker as soon as the homing conditions fail, such as on landing or during
            // a dash.
            if (!homingAttackTarget || homingAttackTarget && homingAttackTarget.activeInHierarchy && !conditions)
            {
                DisableTarget();
            }

            if (player.dead)
            {
                if (waterJet.activeInHierarchy)
                    waterJet.SetActive(false);
                // Returning here skips the per-frame canHomingAttack update at the end.
                return;
            }

            if ((player.controller.collisions.below || player.climbing) && !player.controller.collisions.slidingDownMaxSlope && !player.homingAttacking)
            {
                player.homingAttacked = false;
                player.canHomingAttack = true;
            }

            if (!player.controller.collisions.below && conditions)
                GetClosestEnemy();

            if (player.dashing)
            {
                if (!waterJet.activeInHierarchy)
                    waterJet.SetActive(true);
                // A dash ends when its timer runs out, on a climbable slope, at a wall ahead, or
                // on landing.
                if (dashTime <= 0 || player.controller.collisions.climbingSlope || DashRaycast() || player.controller.collisions.below)
                {
                    StopDash();
                    return;
                }
                if (dashTime > 0)
                    dashTime = dashTime - Time.deltaTime;

                // Holding against the dash direction bleeds speed at 25 units/s; from 15, a full
                // 0.45 s of counter-steer leaves 3.75.
                if ((player.directionalInput.x < 0 && dashDir > 0) || (player.directionalInput.x > 0 && dashDir < 0))
                    dashVelocity -= Time.deltaTime * 25 * Mathf.Sign(dashDir) * player.gravityDirection;

                player.sprite.flipX = dashDir * player.gravityDirection < 0;
                SetJetPosition();

                player.velocity.x = dashVelocity;
                player.velocity.y = player.directionalInput.y * 5;

                // This flag is cleared while a dash is active.
                if (player.homingAttackJumped)
                {
                    if (player.velocity.y <= 0 || player.dashing)
                        player.homingAttackJumped = false;
                }

            }

            // Runs outside the dashing block, so the burst keeps counting down after an early
            // StopDash.
            if (player.dashBurst)
            {
                dashBurstTime -= Time.deltaTime;

                if (dashBurstTime <= 0)
                    player.dashBurst = false;
            }
        }
        else if (Player.currentCharacter != (int)Character.Azura)
        {
            if (player.dashBurst)
                player.dashBurst = false;

            if (homingAttackTarget.activeSelf)
                DisableTarget();
        }

        // Recomputed every frame from the lock-on state, so it overrides the values set at landing
        // and at the end of a homing attack.
        player.canHomingAttack = closest != null && homingAttackTarget.activeInHierarchy;
    }

    /// <summary>
    /// Draws the lock-on box in the editor; with the default values it is 20 by 6 units.
    /// </summary>
    private void OnDrawGizmos()
    {
        if (Player.currentCharacter == (int)Character.Azura)
            Gizmos.DrawWireCube(transform.position, new Vector3(homingAttackRange * 2f, homingAttackUpwardsRange * 2f, 0f));
    }

    /// <summary>
    /// Gives back the single dash charge that Dash consumes.
    /// </summary>
    public override void ResetAbility() => player.canDash = true;
    /// <summary>
    /// Ends any dash and hides the water jet, which StopDash alone leaves playing its end
    /// animation.
    /// </summary>
    public override void CancelAbility()
    {
        StopDash();
        waterJet.SetActive(false);
    }
    public override void TriggerAbility() => Dash();
    public override void TriggerSecondAbility() => HomingAttack();
    public override bool HasSecondAbility() => true;
}
