using MEC;
using System.Collections.Generic;
using UnityEngine;

public class FlatheadBopperAI : RaycastController
{
    [HideInInspector] public bool playerAbove;
    [HideInInspector] public bool isSingleTileRoot;
    //
    [HideInInspector] public float normalSpeed = 2.5f; //Base movement speed. Stomping the Flathead can make it speed up or
                                                       //slow down, but it eventually returns to this speed. (Default: 2.5)
    [SerializeField] private LayerMask passengerMask;
    public bool stationary; //Slammed stalks will retract as far as they can without moving, and will repeatedly
                            //slam down and attempt to return upon being attacked.
    public bool startFromTop; //If true, the flathead will start at the top of its possible range of movement.

    //The flathead will move between these waypoints, which are relative to the start of the raycast.
    public float moveTo;
    [HideInInspector] public float[] waypoints = new float[2];
    //
    [SerializeField] private GameObject stalkTemplate; //Object used to generate the rest of the parent object.
    [SerializeField] private GameObject root; //Root piece.
    [SerializeField] private GameObject mask; //Mask for the spotlights, height adjusts to the current length of the stalk.
    [SerializeField] private Sprite singleTileRootSprite; //Special root when the flathead's root is not stretching.
    [SerializeField] private Transform damageTrigger;
    [SerializeField] private Sprite[] stalkSprites;
    //
    private const float slamSpeed = 16;
    //
    private float speed;
    private float triggerHeight;
    private float velocity;
    private float percentBetweenWaypoints;
    private int fromWaypointIndex;
    private int maxStalkLength = 20;
    private float easeAmount = 0.5f;
    private Rigidbody2D rb;
    private BoxCollider2D damageTriggerBox;
    private Transform head;
    private Animator anim;
    private Player player;
    private bool playerOnTop;
    private bool standingOn;
    private bool playerLeft;
    private bool slammedOn;
    private bool paused;
    private List<Transform> passengers = new List<Transform>();
    private Dictionary<Transform, Controller2D> passengerDictionary = new Dictionary<Transform, Controller2D>();

    public override void Start()
    {
        speed = normalSpeed;
        stalkTemplate.GetComponent<SpriteRenderer>().maskInteraction = SpriteMaskInteraction.None;
        player = Player.instance;
        head = transform.Find("Head");
        boxCollider = head.GetComponent<BoxCollider2D>();
        damageTriggerBox = damageTrigger.GetComponent<BoxCollider2D>();
        rb = head.GetComponent<Rigidbody2D>();
        anim = head.GetComponent<Animator>();
        waypoints[0] = 0;
        waypoints[1] = moveTo;
        //The stalk is generated below the head at runtime.
        GenerateStalk();
        CalculateRaySpacing();
        //If the flathead is stationary, set it far up the stalk and then move it down to meet the minimum moveTo.
        //Also do this if it has been given the startFromTop bool.
        if (stationary || startFromTop)
        {
            head.transform.localPosition = new Vector3(0, moveTo);
            percentBetweenWaypoints = 1;
        }
    }

    private void Update()
    {
        //Pausing the game does funky things with MovePlatform(), so just go around updating anything relevant.
        if (Time.timeScale == 0)
        {
            paused = true;
            return;
        }
        else if (paused)
        {
            paused = false;
            return;
        }
        UpdateRaycastOrigins();
        CheckAbove();
        playerOnTop = passengers.Contains(player.transform) && PlayerOnFlathead();
        //If the player is stepping on the platform, the flathead will move like normal and bring them up with it.
        //A stationary flathead only moves while slammed on, stepped on, or returning after the player left.
        if (!stationary || stationary && (slammedOn || playerOnTop || playerLeft))
        {
            velocity = CalculateVelocity();
            rb.position += Vector2.up * velocity;
        }
        else
            velocity = 0;
        Vector2 moveDistance = new Vector2(0, velocity);
        for (int i = 0; i < passengers.Count; i++)
        {
            Controller2D controller = passengerDictionary[passengers[i]];
            if (!controller.collisions.above)
                //Slide the player if possible.
                if (controller != player.controller || player.playerCrawl.CanGetUp() || moveDistance.y < 0)
                    controller.Move(moveDistance, true);
        }
        passengers.Clear();
        if (playerOnTop && !standingOn)
            PlayerLandedOn();
        if (!playerOnTop && standingOn)
            PlayerLeft();
        //Animations.
        anim.SetBool("PlayerAbove", playerAbove);
        anim.SetBool("SteppedOn", playerOnTop);
    }

    //The logic that the flathead uses when the player lands on top of it.
    private void PlayerLandedOn()
    {
        standingOn = true;
        playerLeft = false; 
        //Check if the player is slamming. If they are, slam the flathead down into the ground.
        if (!player.slamming)
        {
            waypoints[0] = head.localPosition.y;
            waypoints[1] = Mathf.Clamp(head.localPosition.y - 1.25f, 0, moveTo);
        }
        else
        {
            slammedOn = true;
            waypoints[0] = head.localPosition.y;
            waypoints[1] = 0;
            speed = slamSpeed;
        }
        percentBetweenWaypoints = 0; //Should make it regenerate velocity for either situation.
    }

    //The logic that the flathead uses when the player jumps off of it.
    private void PlayerLeft()
    {
        standingOn = false;
        playerLeft = true;
        waypoints[0] = head.localPosition.y;
        waypoints[1] = moveTo;
        percentBetweenWaypoints = 0;
        speed = normalSpeed;
    }

    private float Ease(float x)
    {
        float a = easeAmount + 1; // So it isn't zero, which results in a constant 0.5
        return Mathf.Pow(x, a) / (Mathf.Pow(x, a) + Mathf.Pow(1 - x, a));
    }

    //Mostly stuff about moving between "waypoints".
    private float CalculateVelocity()
    {
        fromWaypointIndex %= waypoints.Length;
        int toWaypointIndex = (fromWaypointIndex + 1) % waypoints.Length;
        float distanceBetweenWaypoints = Mathf.Abs(waypoints[fromWaypointIndex] - waypoints[toWaypointIndex]);
        percentBetweenWaypoints += Time.deltaTime * speed / distanceBetweenWaypoints;
        percentBetweenWaypoints = Mathf.Clamp01(percentBetweenWaypoints);
        float easedPercentage = Ease(percentBetweenWaypoints);
        float newPos = Mathf.Lerp(waypoints[fromWaypointIndex], waypoints[toWaypointIndex], easedPercentage);
        //Also, it reverses where it's trying to go once it reaches the end of its generally useful range.
        if (percentBetweenWaypoints >= 1 && !standingOn)
        {
            percentBetweenWaypoints = 0;
            fromWaypointIndex++;
            if (fromWaypointIndex >= waypoints.Length - 1)
            {
                if (playerLeft) //If this was reached with the player leaving, reset the top waypoint for normal movement.
                {
                    playerLeft = false;
                    waypoints[0] = 0;
                }
                slammedOn = false;
                fromWaypointIndex = 0;
                System.Array.Reverse(waypoints);
            }
        }
        return newPos - head.localPosition.y;
    }

    private void CheckAbove(float rayLength = 0f)
    {
        if (rayLength == 0)
            rayLength = 0.03f;
        Collider2D[] inArea = Physics2D.OverlapAreaAll(raycastOrigins.topLeft + Vector2.up * rayLength, raycastOrigins.bottomRight, passengerMask);
        for (int i = 0; i < inArea.Length; i++)
        {
            var passenger = inArea[i].transform;
            bool isEnemy = passenger.CompareTag("Enemy");
            if ((passenger.CompareTag("Player") || passenger.CompareTag("AttackCollision")) || isEnemy)
            {
                if (!isEnemy || (isEnemy && !passenger.GetComponent<Enemy>().poofed)) // no poofed
                    if (!passengers.Contains(passenger))
                        if (passenger.position.y - inArea[i].bounds.extents.y >= head.position.y)
                        {
                            //Cache the controllers so GetComponent isn't called every frame.
                            passengerDictionary.TryGetValue(passenger, out Controller2D controller);
                            if (controller == null)
                            {
                                controller = passenger.GetComponent<Controller2D>();
                                passengerDictionary.Add(passenger, controller);
                            }
                            if (controller.collisions.below)
                                passengers.Add(passenger);
                        }
            }
        }
    }

    private bool PlayerOnFlathead()
    {
        Vector2 rayOriginLeft = player.controller.raycastOrigins.bottomLeft + Vector2.right * skinWidth;
        Vector2 rayOriginRight = player.controller.raycastOrigins.bottomRight - Vector2.right * skinWidth;
        float rayLength = Mathf.Clamp(Mathf.Abs(player.velocity.y), 0.1f, Mathf.Infinity);

        RaycastHit2D leftCheck = Physics2D.Raycast(rayOriginLeft, Vector2.down, rayLength, player.controller.collisionMask);
        RaycastHit2D rightCheck = Physics2D.Raycast(rayOriginRight, Vector2.down, rayLength, player.controller.collisionMask);

        if (leftCheck && leftCheck.transform == head && rightCheck && rightCheck.transform == head)
        {
            return true;
        }
        else if (leftCheck && rightCheck && standingOn)
        {
            return true;
        }
        else if (!leftCheck && rightCheck && rightCheck.transform == head)
        {
            return true;
        }
        else if (leftCheck && leftCheck.transform == head && !rightCheck)
        {
            return true;
        }

        return false;
    }

    //Makes the stalk below the flathead, with the height of "maxStalkLength".
    private void GenerateStalk()
    {
        //Detect how high the floor is from the center of the flathead.
        RaycastHit2D hit = Physics2D.Raycast(transform.position, Vector2.down, maxStalkLength, collisionMask);
        if (hit)
        {
            root.transform.localPosition = new Vector3(0, -hit.distance + 0.5f);
            triggerHeight = hit.distance + moveTo - 0.5f;
            //Adjust the damage trigger and its box-collider height.
            damageTrigger.SetParent(head);
            damageTrigger.localPosition = new Vector3(0, -triggerHeight * 0.5f);
            damageTrigger.GetComponent<BoxCollider2D>().size = new Vector2(0.9f, triggerHeight);
        }
        else
        {
            Destroy(root); //This is only the case when the flathead has a single tile next to the ceiling.
        }
        int oldIndex = 0;
        int index = 0;
        int itemCount = 0;
        //Generate the stalk...
        for (int i = 1; i <= maxStalkLength; i++)
        {
            GameObject newStalk = Instantiate(stalkTemplate, head);
            newStalk.transform.localPosition = new Vector2(0, -i);
            while (index == oldIndex)
            {
                index = Random.Range(0, stalkSprites.Length);
            }
            newStalk.GetComponent<SpriteRenderer>().sprite = stalkSprites[index];
            oldIndex = index;
            itemCount++;
        }
        //Just in case the hit failed.
        if (!hit)
        {
            damageTrigger.SetParent(head);
            damageTrigger.localPosition = new Vector3(0, -(itemCount * 0.5f) - 0.5f);
            damageTrigger.GetComponent<BoxCollider2D>().size = new Vector2(0.9f, itemCount);
            triggerHeight = itemCount;
        }
        //Adjusts the mask's height and position, which is only there to hide the spotlights when the flathead has hidden itself.
        mask.transform.localScale = new Vector3(mask.transform.localScale.x, itemCount);
        mask.transform.localPosition = new Vector3(0, (itemCount * 0.5f) - 0.5f);
        stalkTemplate.SetActive(false); //The template needed to be enabled for the generation, but it would mess up normal gameplay.
    }

    //Editor-view-only function, just draws a red line to symbolize where the waypoints are, according to moveTo.
    private void OnDrawGizmos()
    {
        if (!Application.isPlaying)
        {
            Debug.DrawLine(transform.position, transform.position + (Vector3.up * moveTo), Color.red);
        }
    }
}
