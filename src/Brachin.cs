/*
 * A hazard that moves along waypoints. Start turns the editor offsets into world positions. Each
 * Update translates the object by the step that CalculatePlatformMovement returns, easing between
 * points and waiting waitTime at each one. When the player or a ViolastroBall touches it, a player
 * whose parasol stab is above its top bounces; otherwise the player takes damage.
 */
using UnityEngine;

public class Brachin : MonoBehaviour {

    public bool stationary = true, behindWater, cyclic;
    public float speed = 2, waitTime;
    [Range(0, 2)] public float easeAmount;
    [Range(1, 5)]
    [SerializeField]
    int worldNum = 1;

    int fromWaypointIndex;
    float percentBetweenWaypoints;
    float nextMoveTime;

    public Vector3[] localWaypoints;
    Vector3[] globalWaypoints;

    SpriteRenderer sprite;

    void Start() {
        // Fixed at start, so moving the object later does not move the path.
        globalWaypoints = new Vector3[localWaypoints.Length];
        for (int i = 0; i < localWaypoints.Length; i++) {
            globalWaypoints[i] = localWaypoints[i] + transform.position;
        }

        GetComponent<Animator>().SetInteger("WorldNum", worldNum);

        if (behindWater) {
            sprite = GetComponent<SpriteRenderer>();
            sprite.sortingLayerName = "BehindGround";
            sprite.sortingOrder = -1;
        }
    }

    void Update() {
        if (!stationary) {
            Vector3 velocity = CalculatePlatformMovement();
            transform.Translate(velocity, Space.World);
        }
    }

    void OnTriggerEnter2D(Collider2D collision) {
        bool isViolastroBall = collision.CompareTag("ViolastroBall");
        if (collision.CompareTag("Player") | isViolastroBall) {
            // The top edge is the centre plus half the world-space height.
            if (Player.instance.parasolStabbing && Player.instance.CheckIfStabIsAbovePosition(transform.position.y + (transform.lossyScale.y / 2))) {
                Player.instance.main["ParasolBounce"]();
            }
            else {
                Player.instance.TakeDamage(transform.position, false, true);
            }
        }
    }


    /// <summary>
    /// Computes x^a / (x^a + (1-x)^a) with a = easeAmount + 1. easeAmount 0 gives linear motion;
    /// with a = 2, x = 0.25 gives 0.0625 / 0.625 = 0.1.
    /// </summary>
    private float Ease(float x) {
        float ease = easeAmount + 1;
        return Mathf.Pow(x, ease) / (Mathf.Pow(x, ease) + Mathf.Pow(1 - x, ease));
    }

    Vector3 CalculatePlatformMovement() {

        if (Time.time < nextMoveTime) {
            return Vector3.zero;
        }

        fromWaypointIndex %= globalWaypoints.Length;
        int toWaypointIndex = (fromWaypointIndex + 1) % globalWaypoints.Length;
        float distanceBetweenWaypoints = Vector3.Distance(globalWaypoints[fromWaypointIndex], globalWaypoints[toWaypointIndex]);
        // Progress advances at speed units per second, so speed 2 over a 4-unit leg takes 2
        // seconds.
        percentBetweenWaypoints += Time.deltaTime * speed/distanceBetweenWaypoints;
        percentBetweenWaypoints = Mathf.Clamp01(percentBetweenWaypoints);
        float easedPercent = Ease(percentBetweenWaypoints);

        Vector3 newPos = Vector3.Lerp(globalWaypoints[fromWaypointIndex], globalWaypoints[toWaypointIndex], easedPercent);

        if (percentBetweenWaypoints >= 1) {
            percentBetweenWaypoints = 0;
            fromWaypointIndex++;

            // Non-cyclic paths ping-pong: with A, B, C, arriving at C reverses the array to C, B,
            // A and restarts at index 0. Cyclic paths let the modulo carry the object from C back
            // to A.
            if (!cyclic) {
                if (fromWaypointIndex >= globalWaypoints.Length - 1) {
                    fromWaypointIndex = 0;
                    System.Array.Reverse(globalWaypoints);
                }
            }
            nextMoveTime = Time.time + waitTime;
        }

        // Returns a displacement, not a position, because Update passes it to Translate.
        return newPos - transform.position;
    }

    void OnDrawGizmos() {
        if (localWaypoints != null) {
            Gizmos.color = Color.red;
            float size = 0.3f;

            for (int i = 0; i < localWaypoints.Length; i++) {
                // In play mode this draws the runtime array, which may have been reversed.
                Vector3 globalWaypointPos = (Application.isPlaying) ? globalWaypoints[i] : localWaypoints[i] + transform.position;
                Gizmos.DrawLine(globalWaypointPos - Vector3.up * size, globalWaypointPos + Vector3.up * size);
                Gizmos.DrawLine(globalWaypointPos - Vector3.left * size, globalWaypointPos + Vector3.left * size);
            }
        }
    }
}
