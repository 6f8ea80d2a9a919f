/*
 * Animates one decorative bird. While idle it hops along the ground near its home x; once told to
 * fly away, it accelerates up and sideways until it is far above its resting height, then destroys
 * itself. Update chooses between flight and idle, InitializeMove counts down to the next burst of
 * hops, and DoMovement integrates each hop against gravity, landing back at startPos.y. The master
 * sets startPos.x, and Start sets startPos.y after grounding the bird.
 */
using UnityEngine;

public class BirdDecorations : MonoBehaviour
{
    [SerializeField] private Sprite[] birdSprites;

    private const float timeBetweenMoveMin = 1f;
    private const float timeBetweenMoveMax = 4f;
    private const float jumpHeight = 4f;
    private const float gravity = -60f;
    private const float maxDistFromHome = 1.2f;
    private float horizontalFlySpeed = 6f;
    private float verticalFlySpeed = 14f;
    private float flyAcceleration = 15f;

    [HideInInspector] public Vector2 startPos;
    private bool flewn = false;
    private bool jumping = false;
    private float direction;
    private float verticalSpeed;
    private float timeSinceLastMove;
    private float timeUntilNextMove;
    private int birdIndex;
    private int moveDir;
    private int jumpTimes;
    private float jumpVelocity;

    private BoxCollider2D box;
    private Rigidbody2D rb;
    private Animator anim;
    private SpriteRenderer sprite;
    private BirdDecorationMaster master;

    void Start()
    {
        rb = GetComponent<Rigidbody2D>();
        anim = GetComponent<Animator>();
        sprite = GetComponent<SpriteRenderer>();
        box = GetComponent<BoxCollider2D>();
        master = GetComponentInParent<BirdDecorationMaster>();
        Extensions.PositionOnGround(rb, box);
        startPos.y = rb.position.y;
        // The chosen sprite index also selects the flight animation in FlyAway.
        birdIndex = Random.Range(0, birdSprites.Length);
        timeUntilNextMove = Random.Range(timeBetweenMoveMin, timeBetweenMoveMax);

        sprite.sprite = birdSprites[birdIndex];
        sprite.flipX = Random.Range(0f, 1f) > 0.5f;
    }

    void Update()
    {
        if (flewn)
        {
            if (verticalSpeed < verticalFlySpeed)
                verticalSpeed = Mathf.Clamp(verticalSpeed + flyAcceleration * Time.deltaTime, 0f, verticalFlySpeed);

            rb.position += new Vector2(horizontalFlySpeed * direction, verticalSpeed) * Time.deltaTime;
            // The bird is removed once it is 40 units above its resting height.
            if (rb.position.y - startPos.y > 40f) Destroy(gameObject);
        }
        else if (!jumping)
        {
            InitializeMove();
        }

        // This runs after the branch, so a hop begun this frame moves at once. After FlyAway,
        // jumping is false and this does nothing.
        DoMovement();
    }

    private void InitializeMove()
    {
        timeSinceLastMove += Time.deltaTime;
        if (timeSinceLastMove >= timeUntilNextMove)
        {
            // Within 1.2 units of home the direction is random; farther out it points back home.
            // For example, a bird at x 2 with home 0 gets moveDir -1.
            if (Mathf.Abs(rb.position.x - startPos.x) < maxDistFromHome)
            {
                moveDir = Random.Range(0f, 1f) > 0.5f ? -1 : 1;
            }
            else
            {
                moveDir = (int)Mathf.Sign(startPos.x - rb.position.x);
            }

            jumping = true;
            sprite.flipX = moveDir > 0;
            jumpVelocity = jumpHeight;
            // The integer Random.Range excludes its maximum, so jumpTimes is 2 to 4.
            jumpTimes = Random.Range(2, 5);
            timeUntilNextMove = Random.Range(timeBetweenMoveMin, timeBetweenMoveMax);
        }
    }
    private void DoMovement()
    {
        if (jumping)
        {
            Vector2 movement = new Vector2(moveDir, jumpVelocity) * Time.deltaTime;

            // The hop continues while the next step stays at or above ground height, and gravity
            // pulls the velocity down. Starting at 4 with gravity -60, one hop lasts about 2*4/60
            // ≈ 0.13 s.
            if (rb.position.y + movement.y >= startPos.y)
            {
                rb.position += movement;
                jumpVelocity += gravity * Time.deltaTime;
                return;
            }

            rb.position = new Vector2(rb.position.x, startPos.y);
            jumpVelocity = jumpHeight;
            // The check uses a post-decrement. With jumpTimes 2 there are two more landings before
            // jumping turns false, so each burst has jumpTimes+1 hops, which is 3 to 5.
            jumping = jumpTimes-- > 0;
            // Resetting the timer means the countdown to the next burst starts only after the last
            // landing.
            timeSinceLastMove = 0;
        }
    }

    public void FlyAway(Collider2D collision)
    {
        flewn = true;
        jumping = false;
        // The direction points away from the collider, so the bird flees sideways from whatever
        // triggered it.
        direction = Mathf.Sign(rb.position.x - collision.transform.position.x);
        sprite.flipX = direction > 0f;
        anim.enabled = true;
        anim.Play("Bird" + (birdIndex + 1));

        // Each bird's flight values are randomized so that the flock spreads out as it leaves.
        verticalFlySpeed += Random.Range(-3f, 3f);
        flyAcceleration += Random.Range(-3f, 3f);
        horizontalFlySpeed += Random.Range(-1f, 1f);
    }
}
