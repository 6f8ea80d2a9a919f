/*
 * Update detects water with overlap points at the top and bottom of the collider and reacts only
 * to changes. On entry it starts swimming and moves the renderers behind the ground; on exit it
 * clears the swim flags and arms exitWaterTimer. While swimming, the top point decides whether the
 * player is surfaced. Unless ironOyster is set, vertical velocity is eased toward a float target
 * and MoveInWater handles horizontal motion and swim animations. SplashOnMove spawns splash copies
 * beside the player.
 */
using UnityEngine;
using MEC;

public class PlayerSwim : MonoBehaviour
{
    [SerializeField] GameObject smallSplash = null;
    [SerializeField] ParticleSystem bubbles = null;
    [SerializeField] Animator parasol = null;

    [HideInInspector] public Vector2 pistachioSwimOffset;

    Player player;
    float currentWaterHeight;
    float playerBoundHeight;
    SpriteRenderer parasolSprite;
    LayerMask waterLayer;
    LayerMask groundLayer;
    bool isWaterFloating;
    bool swimMoving;
    
    bool surfaced;
    bool wasInWater;
    /// <summary>
    /// Underwater, vertical velocity moves toward floatSpeed at waterDrag per second, or toward 0
    /// when surfaced; going from -6 to 3 takes 0.3 s.
    /// </summary>
    float floatSpeed = 3f;
    float waterDrag = 30f;
    void Start()
    {
        player = GetComponent<Player>();
        parasolSprite = parasol.GetComponent<SpriteRenderer>();
        waterLayer = LayerMask.GetMask("Water");
        groundLayer = LayerMask.GetMask("Ground");
        // Half the collider height, captured once, offsets the top and bottom water probe points.
        playerBoundHeight = player.regularCollision.bounds.extents.y;
        pistachioSwimOffset = new Vector2(0, 0.32f);
    }

    public void MoveInWater()
    {
        // During a long jump that started with horizontal input, the player keeps moving in the
        // facing direction; otherwise motion follows the stick.
        float targetVelocityX =
            (player.inputXOnLongJump != 0 && player.longJumping)
            ? player.faceDirection * player.moveSpeed
            : player.directionalInput.x * player.moveSpeed;

        // Horizontal velocity eases with a 0.4 s smooth time and is zeroed on wall contact.
        player.velocity.x = Mathf.SmoothDamp(player.velocity.x, targetVelocityX, ref player.velocityXSmoothing, 0.4f);
        player.velocity.x = (!player.controller.collisions.left && !player.controller.collisions.right) ? player.velocity.x : 0;

        if (!player.slammedInWater)
        {
            player.sprite.flipX = player.faceDirection < 0;
        }

        player.moveDirection = Mathf.Sign(player.velocity.x);

        CameraController.instance.SetY(false);

        if (player.swimSurfaced)
        {
            // Starting to move while surfaced plays SwimForwardEntrance once. Stopping plays
            // SwimIdleEntrance. The first surfaced frame after entering water plays SwimIdle
            // directly, because surfaced is reset on entry.
            if (player.directionalInput.x != 0 && !swimMoving)
            {
                swimMoving = true;
                player.anim.Play("SwimForwardEntrance");
            }
            else if ((swimMoving && player.directionalInput.x == 0) || !surfaced)
            {
                if(surfaced)
                {
                    player.anim.Play("SwimIdleEntrance");
                }
                else if(!surfaced)
                {
                    player.anim.Play("SwimIdle");
                }
                surfaced = true;
                swimMoving = false;
            }
        }
    }

    public void SplashOnMove()
    {
        // Positions the splash 0.4 along moveDirection, or -0.1 for Pistachio, and 0.3 above
        // currentWaterHeight.
        if(!isWaterFloating)
        {
            float xOffset = 0.4f;
            if(Player.currentCharacter == (int)Character.Pistachio)
            {
                xOffset = -0.1f;
            }
            GameObject splash = Instantiate(smallSplash);
            splash.transform.position = new Vector3(transform.position.x + player.moveDirection * xOffset, currentWaterHeight + 0.3f, transform.position.z);
            splash.SetActive(true);
        }
    }

    /// <summary>
    /// Moves the player sprite to BehindGround at order 10 and the effect renderers to order 11, so
    /// effects draw above the player.
    /// </summary>
    public void PlayerSpriteBehindWater()
    {
        player.sprite.sortingLayerName = "BehindGround";
        player.sprite.sortingOrder = 10;

        player.sprintSmokeRenderer.sortingLayerName = "BehindGround";
        player.sprintSmokeRenderer.sortingOrder = 11;

        for(int i = 0; i < player.pistachioAbilities.leafParticleRenderers.Length; i++)
        {
            player.pistachioAbilities.leafParticleRenderers[i].sortingLayerName = "BehindGround";
            player.pistachioAbilities.leafParticleRenderers[i].sortingOrder = 11;
        }

        player.bananaAbilities.wallSlideSmokeRenderer.sortingLayerName = "BehindGround";
        player.bananaAbilities.wallSlideSmokeRenderer.sortingOrder = 11;

        player.playerBounce.stabParticleRenderer.sortingLayerName = "BehindGround";
        player.playerBounce.stabParticleRenderer.sortingOrder = 11;

        player.pistachioAbilities.SetParasol();
    }

    public void SetupSpriteOnSwim()
    {
        PlayerSpriteBehindWater();
        if (Player.currentCharacter == (int)Character.Pistachio && player.ironOyster && !player.gliding)
        {
            player.sprite.transform.localPosition = Vector2.zero;
        }
        SetFairy();
    }

    public void SetFairy()
    {
        if (player.fairy != null && player.fairySprite != null)
        {
            player.fairySprite.sortingLayerName = "BehindGround";
            // Order 9 keeps the fairy just behind the player sprite's 10.
            player.fairySprite.sortingOrder = 9;
        }
    }

    /// <summary>
    /// Casts upward from 0.015 inside each collider edge, over dist plus half the collider height.
    /// A left hit decides the result by its Ground tag, and the right ray counts only when the left
    /// finds nothing.
    /// </summary>
    private bool CheckAbovePlayer(float dist = 1.5f)
    {
        Vector2 leftColliderEdge = transform.position.ToVector2() + new Vector2(-player.colliderSize.x * 0.5f + 0.015f, 0);
        Vector2 rightColliderEdge = transform.position.ToVector2() + new Vector2(player.colliderSize.x * 0.5f - 0.015f, 0);

        RaycastHit2D aboveLeft = Physics2D.Raycast(leftColliderEdge, Vector2.up, dist + player.colliderSize.y * 0.5f, groundLayer);
        RaycastHit2D aboveRight = Physics2D.Raycast(rightColliderEdge, Vector2.up, dist + player.colliderSize.y * 0.5f, groundLayer);
        if (aboveLeft)
        {
            return aboveLeft && aboveLeft.transform.CompareTag("Ground");
        }
        return aboveRight && aboveRight.transform.CompareTag("Ground");
    }

    public bool IsPlayerInWater()
    {
        Vector2 top = transform.position + Vector3.up * playerBoundHeight;
        Vector2 bottom = transform.position - Vector3.up * playerBoundHeight;
        // The player counts as in water if either the top or the bottom point overlaps the water
        // layer.
        return Physics2D.OverlapPoint(top, waterLayer) || Physics2D.OverlapPoint(bottom, waterLayer);
    }

    private void Update()
    {
        // The 0.25 s countdown set on leaving water lets PlayerSprite suppress landing smoke right
        // after exit.
        if (player.exitWaterTimer > 0)
        {
            player.exitWaterTimer -= Time.deltaTime;
        }

        // Entering water starts swimming; leaving it restores the player
        bool inWater = IsPlayerInWater();
        // Comparing with wasInWater runs the entry and exit setup once per transition, not every
        // frame.
        if (inWater && !wasInWater)
        {
            player.swimming = true;
            surfaced = false;
            SetupSpriteOnSwim();
        }
        else if (!inWater && wasInWater)
        {
            player.swimming = false;
            player.swimSurfaced = false;
            player.exitWaterTimer = 0.25f;
            player.ResetSpriteLayer();
        }
        wasInWater = inWater;

        if (player.swimming)
        {
            // Surfaced means the top probe point is out of the water.
            player.swimSurfaced = !Physics2D.OverlapPoint(transform.position + Vector3.up * playerBoundHeight, waterLayer);
            // ironOyster skips buoyancy and MoveInWater, so vertical and horizontal motion are
            // left to other code.
            if (!player.ironOyster)
            {
                player.velocity.y = Mathf.MoveTowards(player.velocity.y, player.swimSurfaced ? 0 : floatSpeed, waterDrag * Time.deltaTime);
                MoveInWater();
            }
        }
    }
}
