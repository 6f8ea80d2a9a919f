/*
 * Manages the crawl state on the shared Player component. Update starts a crawl on its own when
 * CrawlRaycast finds a low ceiling. While the player is grounded it keeps crawl speed and tilts
 * the sprite to the slope, and it calls StopCrawl once ground is lost. Crawl and StopCrawl swap
 * the regular collider between the slide collider's shape and the stored full size, flip
 * crawlCollider's trigger flag and recompute ray spacing. The squash and stretch coroutines
 * recheck player.crawling between halves so that a reversed state ends them early.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;

/* Variables for the fluffy player's crawl ability. */

public class PlayerCrawl : MonoBehaviour
{

    /// <summary>
    /// Update writes this into player.moveSpeed on every grounded crawling frame, so other speed
    /// changes do not last while crawling.
    /// </summary>
    private float crawlSpeed               = 2.5f;
    /// <summary>
    /// Used both as the duration of each tween half and as the coroutine wait, so each transition
    /// takes two of these in total.
    /// </summary>
    private float crawlAnimSpeed           = 0.05f;

    /// <summary>
    /// Holds the last slope angle applied, before it is signed by facing, so an unchanged slope
    /// does not restart the tween every frame.
    /// </summary>
    private float currentRotation;

    private Player player;

    /// <summary>
    /// Set once a nonzero slope is seen, so Update tweens the sprite container back to zero exactly
    /// once after the crawl ends.
    /// </summary>
    bool crawlRotated;
    /// <summary>
    /// Kept so each new rotation can kill the running one, which stops two DORotate tweens from
    /// fighting.
    /// </summary>
    Tween crawlRotateTween;

    void Start()
    {
        // Assigns the player (base) component to a variable.
        player = GetComponent<Player>();
    }


    // Fires a ray to check if the player can crawl.
    // Returns whether a solid surface was hit.
    public bool CrawlRaycast()
    {
        // Points toward the player's head: up normally and down under anti-gravity.
        Vector2 rayDir = (player.antiGravity) ? Vector2.down : Vector2.up;

        // Starts from the foot corners, moved half a unit toward the head, so with the 0.6 length
        // each ray covers from 0.5 to 1.1 units above the feet.
        Vector2 rayOriginL = (!player.antiGravity) ? player.controller.raycastOrigins.bottomLeft  : player.controller.raycastOrigins.topLeft;
        rayOriginL += rayDir * 0.5f;
        Vector2 rayOriginR = (!player.antiGravity) ? player.controller.raycastOrigins.bottomRight : player.controller.raycastOrigins.topRight;
        rayOriginR += rayDir * 0.5f;

        // Uses player.collisionLayer, not the controller's collisionMask that CanGetUp uses.
        RaycastHit2D rcLeft = Physics2D.Raycast(rayOriginL, rayDir, 0.6f, player.collisionLayer);
        RaycastHit2D rcRight = Physics2D.Raycast(rayOriginR, rayDir, 0.6f, player.collisionLayer);

        // Hits tagged as one-way or stairs do not count as a ceiling. The RaycastHit2D converts to
        // bool on return, and the left ray is checked first.
        if (rcLeft && !rcLeft.transform.CompareTag("One-sided") && !rcLeft.transform.CompareTag("One-way-Platform") && !rcLeft.transform.CompareTag("Stairs")) return rcLeft;
        if (rcRight && !rcRight.transform.CompareTag("One-sided") && !rcRight.transform.CompareTag("One-way-Platform") && !rcRight.transform.CompareTag("Stairs")) return rcRight;
        return false;
    }

    // Checks if the player can stand up.
    public bool CanGetUp()
    {
        // Sweeps a strip one skinWidth thick across the standing body height. With height h and
        // skin s it starts 4s above the feet and travels h minus 8s.
        float castDistance = player.colliderSize.y - 8 * RaycastController.skinWidth;
        float castStartY = player.controller.raycastOrigins.bottomLeft.y + 4 * RaycastController.skinWidth;
        Vector2 castDirection = (player.antiGravity) ? Vector2.down : Vector2.up;

        Vector2 boxCastOrigin = new Vector2(player.rb.position.x, castStartY);
        Vector2 boxCastSize = new Vector2(player.colliderSize.x - 2 * RaycastController.skinWidth, RaycastController.skinWidth);

        RaycastHit2D chest = Physics2D.BoxCast(boxCastOrigin, boxCastSize, 0, castDirection, castDistance, player.controller.collisionMask);

        // A hit at distance 0 means the box already overlapped at its start, and that case is not
        // treated as a blocking ceiling.
        if (chest && !chest.transform.CompareTag("One-sided") && !chest.transform.CompareTag("One-way-Platform") && !chest.transform.CompareTag("Stairs") && chest.distance > 0) return false;
        return true;
    }


    // Resets the sprite's visuals.
    void ResetCrawlAnim()
    {
        // Reset the sprite transform to it's default
        player.sprite.transform.DOScale(new Vector3(1, 1, 1), crawlAnimSpeed);
        player.sprite.transform.DOLocalMoveY(0, crawlAnimSpeed);
    }


    IEnumerator _DoCrawl()
    {
        // Player transitions into crawling visually (squash -> stretch movement)
        player.sprite.transform.DOScale(new Vector3(0.8f, 1.2f, 1), crawlAnimSpeed);
        player.sprite.transform.DOLocalMoveY(0.2f, crawlAnimSpeed);

        yield return new WaitForSeconds(crawlAnimSpeed);

        // If the crawl was cancelled during the first half, the sprite is reset and the Crawling
        // animation is never set.
        if (!player.crawling)
        {
            ResetCrawlAnim();
            yield break;
        }

        player.anim.SetBool("Crawling", true);
        player.anim.Play("Crawl");

        player.sprite.transform.DOScale(new Vector3(1.2f, 0.8f, 1), crawlAnimSpeed);
        player.sprite.transform.DOLocalMoveY(-0.2f, crawlAnimSpeed);

        yield return new WaitForSeconds(crawlAnimSpeed);

        ResetCrawlAnim();
    }

    IEnumerator _StopCrawl()
    {
        // Squash -> Stretch -> Standing
        player.sprite.transform.DOScale(new Vector3(1.2f, 0.8f, 1), crawlAnimSpeed);
        player.sprite.transform.DOLocalMoveY(-0.2f, crawlAnimSpeed);

        yield return new WaitForSeconds(crawlAnimSpeed);

        // Stop the coroutine if this variable becomes different mid-coroutine
        if (player.crawling) yield break;

        // Reaching here means the player is still not crawling after the first half.
        player.anim.SetBool("Crawling", false);

        player.sprite.transform.DOScale(new Vector3(0.8f, 1.2f, 1), crawlAnimSpeed);
        player.sprite.transform.DOLocalMoveY(0.2f, crawlAnimSpeed);

        yield return new WaitForSeconds(crawlAnimSpeed);

        ResetCrawlAnim();
    }


    /// <summary>
    /// The outer condition also lets a player who cannot stand crawl while airborne. The inner if
    /// belongs to it, so the face-offset code below runs when either test fails.
    /// </summary>
    public void Crawl()
    {
        // This bit of code allows the player to crawl "through the air", although it needs to check the player can normally crawl as well.
        if (player.controller.collisions.below || player.AntiGravityFloor() || !player.CanGetUp())
            // The player cannot crawl while performing other abilities
            // It also checks if you're in the water and if there's a soaked fluff on your back so the player can crawl while swimming
            if (!player.longJumping && !player.sliding && !player.crawling && !player.dead && !player.forceBounceVelocity && (!player.swimming || (player.swimming && player.ironOyster)) && !player.slamming)
            {
                // Sprinting is stopped before moveSpeed is replaced with crawlSpeed.
                player.StopSprint(true);

                player.crawling = true;
                player.moveSpeed = crawlSpeed;
                player.anim.SetBool("Sliding", false);
                

                // Crawl anim
                if (!CrawlRaycast() && CanGetUp())
                    StartCoroutine(_DoCrawl());
                else
                {
                    // Under a low ceiling, or when unable to stand, the squash tween is skipped
                    // and the tilt and animation are applied at once.
                    SetSpriteRotation(true);
                    player.anim.SetBool("Crawling", true);
                }

                player.spriteMethods.timerIdle = 0;

                // StopCrawl restores the shape from colliderSize and colliderOffset, not from
                // values saved here.
                player.regularCollision.offset = player.slideCollisionCollider.offset;
                player.regularCollision.size = player.slideCollisionCollider.size;

                player.crawlCollider.isTrigger = true;

                // Ray spacing depends on collider size, so it must be recomputed after every
                // resize.
                player.controller.CalculateRaySpacing();

                // Returning skips the offset mirroring below on the entering frame.
                return;
            }

        // Keep this here so crawling is smooth when directions switch
        if (player.crawling && player.faceDirection != 0f)
            player.crawlCollider.offset = new Vector2(Mathf.Abs(player.crawlCollider.offset.x) * player.faceDirection, player.crawlCollider.offset.y);
    }

    public void StopCrawl()
    {
        if (!player.crawling) return;

        // Sliding overrides the headroom check, so a slide can end a crawl under a ceiling.
        if (CanGetUp() || player.sliding)
        { 
            player.crawling = false;
            player.moveSpeed = player.defaultSpeed;

            // The stand-up tween runs only on a normal grounded stop. Otherwise the animation flag
            // is cleared at once.
            if (!player.sliding && player.controller.collisions.below && !player.wallSliding)
                StartCoroutine(_StopCrawl());
            else
                player.anim.SetBool("Crawling", false);
            // Resets playerSprite, while Update tweens the tilted spriteContainer back separately.
            player.playerSprite.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);

            player.regularCollision.size = player.colliderSize;
            player.regularCollision.offset = player.colliderOffset;

            player.crawlCollider.isTrigger = false;

            player.controller.CalculateRaySpacing();
        }
    }

    void Update()
    {
        if (player.physicsDisabled)
            return;

        // An auto-crawl under a low ceiling ends this frame's work.
        if (!player.crawling && CrawlRaycast())
        {
            Crawl();
            return;
        }

        if (player.crawling)
        {
            // If StopCrawl is blocked by a ceiling, the player stays crawling while airborne and
            // this branch runs again the next frame.
            if (!player.controller.collisions.below)
            {
                StopCrawl();
                return;
            }

            player.moveSpeed = crawlSpeed;

            SetSpriteRotation();

            return;
        }

        if (!player.crawling && crawlRotated)
        {
            currentRotation = 0;
            crawlRotated = false;

            if(crawlRotateTween != null)
                crawlRotateTween.Kill();

            // Rotates back over 0.1 seconds.
            crawlRotateTween = player.spriteContainer.DORotate(Vector3.zero, 0.1f);
        }
    }

    void SetSpriteRotation(bool instant = false)
    {
        if (player.controller.collisions.below)
        {
            float dist = 0.1f;

            float faceDirection = player.faceDirection;
            float slopeAngle = 0;

            // The front foot corner casts forward and the back corner casts backward, each 0.1
            // along the ground, with the front ray taking priority.
            Vector2 rayOriginR = (faceDirection == 1) ? player.controller.raycastOrigins.bottomRight : player.controller.raycastOrigins.bottomLeft;
            Vector2 rayOriginL = (faceDirection == 1) ? player.controller.raycastOrigins.bottomLeft : player.controller.raycastOrigins.bottomRight;

            RaycastHit2D rcRight = Physics2D.Raycast(rayOriginR, Vector2.right * faceDirection, dist, player.controller.collisionMask);
            RaycastHit2D rcLeft = Physics2D.Raycast(rayOriginL, Vector2.right * -faceDirection, dist, player.controller.collisionMask);

            Debug.DrawRay(rayOriginR, Vector2.right * faceDirection, Color.yellow);
            Debug.DrawRay(rayOriginL, Vector2.right * -faceDirection, Color.yellow);

            if (rcRight)
            {
                // A forward hit on a 30 degree slope gives an angle of 30. A back-only hit gives
                // minus 30.
                slopeAngle = Vector2.Angle(rcRight.normal, Vector2.up);
            }
            else if (rcLeft)
            {
                slopeAngle = -Vector2.Angle(rcLeft.normal, Vector2.up);
            }

            // If the slope angle is different to the current rotation
            if (slopeAngle != currentRotation && Mathf.Abs(slopeAngle) < player.controller.maxSlopeAngle)
            {
                currentRotation = slopeAngle;

                if (crawlRotateTween != null)
                    crawlRotateTween.Kill();

                if (!instant)
                    crawlRotateTween = player.spriteContainer.DORotate(new Vector3(0, 0, slopeAngle * faceDirection), 0.1f);
                else
                    player.spriteContainer.transform.localRotation = Quaternion.Euler(0f, 0f, slopeAngle * faceDirection);
            }

            // The flag is only cleared in Update, once crawling has stopped.
            if(!crawlRotated && slopeAngle != 0)
            {
                crawlRotated = true;
            }
        }
    }

}
