/*
 * Gives collision-casting subclasses inset ray origins at the corners of a BoxCollider2D, plus how
 * many rays to cast along each side and how far apart. Start finds the collider and computes
 * counts and spacing once, while UpdateRaycastOrigins refreshes the corners from the collider's
 * current bounds.
 */
using UnityEngine;

public class RaycastController : MonoBehaviour
{
    public LayerMask collisionMask;

    /// <summary>
    /// Bounds shrink by this amount on every side, so the origins sit just inside the collider.
    /// </summary>
    public const float skinWidth = .015f;

    public float dstBetweenRays = .25f;

    [HideInInspector]
    public int horizontalRayCount;

    [HideInInspector]
    public int verticalRayCount;

    [HideInInspector]
    public float horizontalRaySpacing;

    [HideInInspector]
    public float verticalRaySpacing;

    [HideInInspector]
    public BoxCollider2D boxCollider;

    public struct RaycastOrigins
    {
        public Vector2 topLeft, topRight;
        public Vector2 bottomLeft, bottomRight;
    }

    public RaycastOrigins raycastOrigins;

    [HideInInspector]
    public Bounds bounds;

    /// <summary>
    /// Remembers a failed lookup so GetComponent is not retried on every call; the origins then
    /// keep their previous values.
    /// </summary>
    bool noBoxColliderFound;

    /// <summary>
    /// An override that skips base.Start leaves the ray counts at zero.
    /// </summary>
    public virtual void Start()
    {
        if (boxCollider == null)
        {
            boxCollider = GetComponent<BoxCollider2D>();
        }
        CalculateRaySpacing();
    }

    public void UpdateRaycastOrigins()
    {
        if (boxCollider == null && !noBoxColliderFound)
        {
            boxCollider = GetComponent<BoxCollider2D>();
            if (boxCollider == null)
            {
                noBoxColliderFound = true;
                return;
            }
        }
        if (boxCollider == null) return;
        bounds = boxCollider.bounds;
        bounds.Expand(skinWidth * -2);

        raycastOrigins.bottomLeft = new Vector2(bounds.min.x, bounds.min.y);
        raycastOrigins.bottomRight = new Vector2(bounds.max.x, bounds.min.y);
        raycastOrigins.topLeft = new Vector2(bounds.min.x, bounds.max.y);
        raycastOrigins.topRight = new Vector2(bounds.max.x, bounds.max.y);
    }

    /// <summary>
    /// Needs boxCollider set, since it reads its bounds directly. A 1 x 2 collider shrinks to 0.97
    /// x 1.97, giving round(7.88) = 8 horizontal and round(3.88) = 4 vertical rays, spaced 1.97 / 7
    /// ≈ 0.281 and 0.97 / 3 ≈ 0.323.
    /// </summary>
    public void CalculateRaySpacing()
    {
        Bounds bounds = boxCollider.bounds;
        bounds.Expand(skinWidth * -2);

        float boundsWidth = bounds.size.x;
        float boundsHeight = bounds.size.y;

        horizontalRayCount = Mathf.RoundToInt(boundsHeight / dstBetweenRays);
        verticalRayCount = Mathf.RoundToInt(boundsWidth / dstBetweenRays);

        // At least 3 rays per side keeps the divisor below at 2 or more.
        horizontalRayCount = Mathf.Clamp(horizontalRayCount, 3, int.MaxValue);
        verticalRayCount = Mathf.Clamp(verticalRayCount, 3, int.MaxValue);

        horizontalRaySpacing = bounds.size.y / (horizontalRayCount - 1);
        verticalRaySpacing = bounds.size.x / (verticalRayCount - 1);
    }
}
