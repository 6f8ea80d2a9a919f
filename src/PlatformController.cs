/*
 * Moves a platform along world waypoints built from localWaypoints in Start, easing between each
 * pair and pausing waitTime at each, and carries anything in passengerMask along. Each Update
 * computes this frame's displacement and casts rays from the RaycastController origins to list
 * passengers and their pushes. It then moves the passengers flagged to go first, moves the
 * Rigidbody2D, and moves the rest through their Controller2D. With moveOnTouched the platform
 * stays still until CheckAbove finds a grounded player on top; moveOnceAfterTouched can re-arm
 * that wait when a non-cyclic run turns back.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using MEC;

/// <summary>
/// One planned push: the displacement to apply, whether the rider counts as standing on the
/// platform, and whether it moves before the platform does.
/// </summary>
public struct PassengerMovement
{
    public Transform transform;
    public Vector3 velocity;
    public bool standingOnPlatform;
    public bool moveBeforePlatform;

    public PassengerMovement(Transform _transform, Vector3 _velocity, bool _standingOnPlatform, bool _moveBeforePlatform)
    {
        transform = _transform;
        velocity = _velocity;
        standingOnPlatform = _standingOnPlatform;
        moveBeforePlatform = _moveBeforePlatform;
    }
}

public class PlatformController : RaycastController
{
    /// <summary>
    /// Caches each passenger's Controller2D lookup, null included; entries are never removed.
    /// </summary>
    private Dictionary<Transform, Controller2D> passengerDictionary = new Dictionary<Transform, Controller2D>();

    public LayerMask passengerMask;
    public Animator anim;
    public GameObject pointSprite;
    public Vector3[] localWaypoints;
    private Vector3[] globalWaypoints;
    private Vector3[] storedWaypoints;

    [HideInInspector] public Vector3 velocity;
    public float maxSpeed;
    public float speed;
    public bool cyclic;
    public bool moveOnTouched;
    public bool doNotMove;
    public bool moveOnceAfterTouched;
    public bool generatePoints;
    public float waitTime;
    /// <summary>
    /// Ease uses easeAmount + 1 as its exponent: 0 gives linear motion, and larger values give
    /// slower starts and ends.
    /// </summary>
    [Range(0, 2)]
    public float easeAmount;
    public bool returnToOriginalPosition; // indefinite only
    /// <summary>
    /// Start of the current leg; taken modulo the waypoint count before use.
    /// </summary>
    private int fromWaypointIndex;
    /// <summary>
    /// Effective speed; CalculatePlatformMovement returns zero while it is 0, which is how
    /// untouched moveOnTouched platforms stay still.
    /// </summary>
    private float platSpeed;
    private bool resetAfterMovement;

    [HideInInspector] public float percentBetweenWaypoints;
    [HideInInspector] public float nextMoveTime;

    //to control moving platform speed
    public bool setMaxSpeed;
    /// <summary>
    /// Subtracted from every waypoint's y during movement, which shifts the path down and leaves
    /// globalWaypoints unchanged.
    /// </summary>
    [HideInInspector] public float lowerAmount;

    private Rigidbody2D rb;
    private List<PassengerMovement> passengerMovement;
    private GameObject pointsContainer;

    /// <summary>
    /// Also called again when a BackToOriginalPosition leg ends, and then rebuilds globalWaypoints
    /// from the current position.
    /// </summary>
    public override void Start()
    {
        base.Start();
        // A maxSpeed of 0 falls back to speed.
        if (maxSpeed == 0)
        {
            maxSpeed = speed;
        }
        if (!moveOnTouched)
        {
            platSpeed = speed;
        }

        globalWaypoints = new Vector3[localWaypoints.Length];
        for (int i = 0; i < localWaypoints.Length; i++)
        {
            globalWaypoints[i] = localWaypoints[i] + transform.position;
        }

        if (generatePoints)
        {
            Timing.RunCoroutine(_GeneratePoints());
        }

        if (moveOnTouched && anim != null)
        {
            anim.SetBool("Blue", true);
        }

        rb = GetComponent<Rigidbody2D>();
    }

    IEnumerator<float> _GeneratePoints()
    {
        yield return Timing.WaitForOneFrame;
        GeneratePoints();
    }

    /// <summary>
    /// Places a dot about every 2 units on each leg: half the leg length, rounded, gives the
    /// interval count, and d/distance spreads them evenly with both ends included. Later legs skip
    /// d = 0 because the previous leg already placed that point. E.g. a 5-unit leg rounds 2.5 to 2
    /// and places dots at 0, 0.5 and 1 of the way.
    /// </summary>
    private void GeneratePoints()
    {
        // A rerun of Start replaces the dots it placed before.
        if (pointsContainer) Destroy(pointsContainer);
        GameObject globalContainer = pointsContainer = new GameObject("PlatformWaypoints");

        for (int i = 1; i < globalWaypoints.Length; i++)
        {
            float distance = Mathf.Round((globalWaypoints[i - 1] - globalWaypoints[i]).magnitude / 2f);
            for (int d = (i == 1) ? 0 : 1; d <= distance; d++)
            {
                GameObject wayPoint = Instantiate(pointSprite, globalContainer.transform);
                wayPoint.transform.position = Vector3.Lerp(globalWaypoints[i - 1], globalWaypoints[i], d / distance);
            }
        }
        // The closing leg between the first and last waypoints skips both ends, since each already
        // has a dot.
        if (cyclic)
        {
            float distance = Mathf.Round((globalWaypoints[0] - globalWaypoints[globalWaypoints.Length - 1]).magnitude / 2f);
            for (int d = 1; d <= distance - 1f; d++)
            {
                GameObject wayPoint = Instantiate(pointSprite, globalContainer.transform);
                wayPoint.transform.position = Vector3.Lerp(globalWaypoints[0], globalWaypoints[globalWaypoints.Length - 1], d / distance);
            }
        }
    }

    /// <summary>
    /// Restarts at the first waypoint, at the start of a leg, with no pending wait.
    /// </summary>
    public void ResetVariables()
    {
        percentBetweenWaypoints = 0;
        fromWaypointIndex = 0;
        nextMoveTime = 0;
    }

    /// <summary>
    /// Starts a leg from index 1 and arms resetAfterMovement, so when that leg ends the platform
    /// zeroes its local position, takes a copy of the given waypoints as localWaypoints and reruns
    /// Start. Progress on the leg is kept unless the platform was moving down, which restarts it at
    /// 0.
    /// </summary>
    public void BackToOriginalPosition(Vector3[] _storedWaypoints)
    {
        fromWaypointIndex = 1;
        nextMoveTime = 0;
        resetAfterMovement = true;
        storedWaypoints = (Vector3[])_storedWaypoints.Clone();

        if (velocity.y < 0)
        {
            percentBetweenWaypoints = 0;
        }
    }

    /// <summary>
    /// Passengers flagged to move first (pushed, or on a rising platform) move before rb.position
    /// changes; riders on top follow after it.
    /// </summary>
    void Update()
    {
        UpdateRaycastOrigins();

        // On the frame CheckAbove clears moveOnTouched, the movement block below already runs.
        if (moveOnTouched)
        {
            CheckAbove();
        }

        if (!doNotMove && !moveOnTouched)
        {
            velocity = CalculatePlatformMovement();

            CalculatePassengerMovement(velocity);

            MovePassengers(true);
            // velocity is a per-frame displacement rather than units per second, and rb must exist
            // here.
            rb.position += new Vector2(velocity.x, velocity.y);
            MovePassengers(false);
        }
    }

    /// <summary>
    /// Casts short rays up from the top edge; a hit on the Player tag while the player is grounded
    /// or on a moving platform copies speed into platSpeed and clears moveOnTouched for good.
    /// </summary>
    void CheckAbove()
    {
        float rayLength = 0.03f;

        for (int i = 0; i < verticalRayCount; i++)
        {
            Vector2 rayOrigin = raycastOrigins.topLeft + Vector2.right * (verticalRaySpacing * i);
            RaycastHit2D hit = Physics2D.Raycast(rayOrigin, Vector2.up, rayLength, passengerMask);

            if (hit && hit.transform.gameObject.CompareTag("Player"))
            {
                if (Player.instance.controller.collisions.below || Player.instance.controller.collisions.standingOnMovingPlatform)
                {
                    platSpeed = speed;
                    moveOnTouched = false;
                }

            }
        }
    }

    /// <summary>
    /// Computes x^a / (x^a + (1-x)^a), which keeps 0 at 0 and 1 at 1 and is symmetric about 0.5.
    /// E.g. easeAmount 1 and x 0.25 give 0.0625 / (0.0625 + 0.5625) = 0.1.
    /// </summary>
    float Ease(float x)
    {
        float a = easeAmount + 1;
        return Mathf.Pow(x, a) / (Mathf.Pow(x, a) + Mathf.Pow(1 - x, a));
    }

    /// <summary>
    /// Advances progress by speed times frame time over leg length and returns the move from the
    /// current position to the eased point. E.g. speed 2 on a 4-unit leg adds 0.5 per second, so
    /// the leg takes 2 s plus waitTime.
    /// </summary>
    Vector3 CalculatePlatformMovement()
    {
        if (Time.time < nextMoveTime || platSpeed <= 0)
        {
            if (anim)
            {
                anim.SetBool("Moving", false);
            }
            return Vector3.zero;
        }
        if (anim)
        {
            anim.SetBool("Moving", true);
        }

        var lowerOffset = new Vector3(0, lowerAmount);

        // The increment below can push fromWaypointIndex past the end on cyclic paths, so it is
        // wrapped here.
        fromWaypointIndex %= globalWaypoints.Length;
        int toWaypointIndex = (fromWaypointIndex + 1) % globalWaypoints.Length;
        float distanceBetweenWaypoints = Vector3.Distance(globalWaypoints[fromWaypointIndex] - lowerOffset, globalWaypoints[toWaypointIndex] - lowerOffset);

        //If the platform is moving faster than the max speed, do what the max speed says lol
        if (platSpeed > maxSpeed && setMaxSpeed)
        {
            percentBetweenWaypoints += (Time.deltaTime * maxSpeed) / distanceBetweenWaypoints;
        }

        //else just move the platform normally
        else
        {
            percentBetweenWaypoints += (Time.deltaTime * platSpeed) / distanceBetweenWaypoints;
        }
        // Clamped so the last frame of a leg lands exactly on the target waypoint.
        percentBetweenWaypoints = Mathf.Clamp01(percentBetweenWaypoints);
        float easedPercentBetweenWaypoints = Ease(percentBetweenWaypoints);

        Vector3 newPos = Vector3.Lerp(globalWaypoints[fromWaypointIndex] - lowerOffset, globalWaypoints[toWaypointIndex] - lowerOffset, easedPercentBetweenWaypoints);

        if (percentBetweenWaypoints >= 1)
        {
            percentBetweenWaypoints = 0;
            fromWaypointIndex++;

            // On back-and-forth paths, reaching the last waypoint reverses the array and restarts
            // at index 0, so the platform retraces its points backward.
            if (!cyclic && !returnToOriginalPosition && fromWaypointIndex >= globalWaypoints.Length - 1)
            {
                fromWaypointIndex = 0;
                Array.Reverse(globalWaypoints);

                // Re-arms the touch wait when this arrival point's y is within 0.1 of the next
                // target's y in the reversed order.
                if (moveOnceAfterTouched && Mathf.Abs(newPos.y - globalWaypoints[1].y) < 0.1f)
                    moveOnTouched = true;
            }
            nextMoveTime = Time.time + waitTime;

            // Ends a BackToOriginalPosition leg by restoring the stored waypoints and rebuilding
            // from the zeroed local position.
            if (resetAfterMovement)
            {
                resetAfterMovement = false;
                transform.localPosition = Vector3.zero;
                localWaypoints = storedWaypoints;
                Start();
            }
            else if (returnToOriginalPosition) // For indefinite platforms
            {
                // Indefinite platforms restart at index 0 with no wait instead of reversing.
                fromWaypointIndex = 0;
                nextMoveTime = 0;
                percentBetweenWaypoints = 0;
            }
        }

        // Returned as a displacement from the rigidbody position, which Update adds it to.
        return newPos - new Vector3(rb.position.x, rb.position.y, transform.position.z);
    }

    /// <summary>
    /// Runs twice per frame, first for the passengers flagged to move before the platform and then
    /// for the rest; a passenger with no Controller2D is skipped.
    /// </summary>
    void MovePassengers(bool beforeMovePlatform)
    {
        foreach (PassengerMovement passenger in passengerMovement)
        {
            if (!passengerDictionary.ContainsKey(passenger.transform))
            {
                passengerDictionary.Add(passenger.transform, passenger.transform.GetComponent<Controller2D>());
            }

            if (passenger.moveBeforePlatform == beforeMovePlatform)
            {
                Controller2D controller = passengerDictionary[passenger.transform];
                if (controller != null)
                {
                    controller.Move(passenger.velocity, passenger.standingOnPlatform);
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds the list every frame; movedPassengers limits each passenger to one push, with the
    /// vertical pass first, then the horizontal pass, then riders on top.
    /// </summary>
    void CalculatePassengerMovement(Vector3 velocity)
    {
        HashSet<Transform> movedPassengers = new HashSet<Transform>();
        passengerMovement = new List<PassengerMovement>();

        float directionX = Mathf.Sign(velocity.x);
        float directionY = Mathf.Sign(velocity.y);

        // Vertically moving platform
        if (velocity.y != 0)
        {
            // Ray length is this frame's movement plus the skin, so anything the platform would
            // reach is caught.
            float rayLength = Mathf.Abs(velocity.y) + skinWidth;

            for (int i = 0; i < verticalRayCount; i++)
            {
                Vector2 rayOrigin = (directionY == -1) ? raycastOrigins.bottomLeft : raycastOrigins.topLeft;
                rayOrigin += Vector2.right * (verticalRaySpacing * i);

                RaycastHit2D hit = Physics2D.Raycast(rayOrigin, Vector2.up * directionY, rayLength, passengerMask);

                if (hit)
                {
                    // Accepts a hit only if its pivot is at least the hit's y scale minus
                    // skinWidth above the platform's pivot, or if it is tagged Enemy.
                    if (!movedPassengers.Contains(hit.transform) && (hit.transform.position.y >= transform.position.y + hit.transform.lossyScale.y - skinWidth || hit.transform.CompareTag("Enemy"))) // Player is ontop of or next to moving platform
                    {
                        movedPassengers.Add(hit.transform);
                        // A passenger is carried sideways only when the platform rises. pushY
                        // closes the gap: rising 0.1 with skinWidth 0.015 and a hit at 0.065 gives
                        // 0.05, leaving the two in contact.
                        float pushX = (directionY == 1) ? velocity.x : 0;
                        float pushY = velocity.y - (hit.distance - skinWidth) * directionY;

                        passengerMovement.Add(new PassengerMovement(hit.transform, new Vector3(pushX, pushY), directionY == 1, true));
                    }
                }
            }
        }

        // Horizontally moving platform
        if (velocity.x != 0)
        {
            float rayLength = Mathf.Abs(velocity.x) + skinWidth;

            for (int i = 0; i < horizontalRayCount; i++)
            {
                Vector2 rayOrigin = (directionX == -1) ? raycastOrigins.bottomLeft : raycastOrigins.bottomRight;
                rayOrigin += Vector2.up * (horizontalRaySpacing * i);

                RaycastHit2D hit = Physics2D.Raycast(rayOrigin, Vector2.right * directionX, rayLength, passengerMask);

                if (hit)
                {
                    if (!movedPassengers.Contains(hit.transform) && (hit.transform.position.y >= transform.position.y + hit.transform.lossyScale.y - skinWidth || hit.transform.CompareTag("Enemy"))) // Player is next to moving platform
                    {
                        movedPassengers.Add(hit.transform);
                        float pushX = velocity.x - (hit.distance - skinWidth) * directionX;
                        // Side-pushed passengers also get a 0.015 downward push.
                        float pushY = -0.015f;

                        passengerMovement.Add(new PassengerMovement(hit.transform, new Vector3(pushX, pushY), false, true));
                    }
                }
            }
        }

        // The rays above miss riders on a platform moving down or only sideways, so a short upward
        // check finds them, and they move after the platform.
        if (directionY == -1 || (velocity.y == 0 && velocity.x != 0))// Player is on top of horizontally or downward moving platform
        {
            // Check for player being on top of platform
            float rayLength = 0.03f;

            for (int i = 0; i < verticalRayCount; i++)
            {
                Vector2 rayOrigin = raycastOrigins.topLeft + Vector2.right * (verticalRaySpacing * i);
                RaycastHit2D hit = Physics2D.Raycast(rayOrigin, Vector2.up, rayLength, passengerMask);

                if (hit)
                {
                    if (!movedPassengers.Contains(hit.transform) && (hit.transform.position.y >= transform.position.y + hit.transform.lossyScale.y - skinWidth || hit.transform.CompareTag("Enemy")))
                    {
                        // An airborne player above a sideways-moving platform is skipped
                        // without being carried.
                        if (hit.transform.CompareTag("Player") && !Player.instance.controller.collisions.below && velocity.y == 0)
                        {
                            continue;
                        }
                        movedPassengers.Add(hit.transform);
                        float pushX = velocity.x;
                        float pushY = velocity.y;

                        passengerMovement.Add(new PassengerMovement(hit.transform, new Vector3(pushX, pushY), true, false));
                    }
                }
            }
        }
    }

    /// <summary>
    /// Only while not playing, draws a red cross of half-size 0.3 at each local waypoint offset
    /// from the current position.
    /// </summary>
    void OnDrawGizmos()
    {
        if (!Application.isPlaying && localWaypoints != null)
        {
            Gizmos.color = Color.red;
            float size = .3f;

            for (int i = 0; i < localWaypoints.Length; i++)
            {
                Vector3 globalWaypointPos = (Application.isPlaying) ? globalWaypoints[i] : localWaypoints[i] + transform.position;
                Gizmos.DrawLine(globalWaypointPos - Vector3.up * size, globalWaypointPos + Vector3.up * size);
                Gizmos.DrawLine(globalWaypointPos - Vector3.left * size, globalWaypointPos + Vector3.left * size);
            }
        }
    }
}
