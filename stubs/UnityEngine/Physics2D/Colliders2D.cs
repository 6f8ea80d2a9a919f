// Stand-in for UnityEngine.Collider2D, BoxCollider2D, CircleCollider2D and PolygonCollider2D (Unity engine):
// shape data, world bounds from the transform, and the world shape the queries and contacts use.
using System;

namespace UnityEngine
{
    public partial class Collider2D : Behaviour
    {
        public bool isTrigger;

        public Vector2 offset;

        public Bounds bounds
        {
            get
            {
                Shape2D s = GetShape();
                if (s == null)
                {
                    Vector3 p = transform.position;
                    return new Bounds(p, new Vector3(0f, 0f, 0f));
                }
                Vector2 c = (s.min + s.max) * 0.5f;
                Vector2 size = s.max - s.min;
                return new Bounds(new Vector3(c.x, c.y, transform.position.z), new Vector3(size.x, size.y, 0f));
            }
        }

        // The world shape, or null when the collider has none.
        internal virtual Shape2D GetShape()
        {
            return null;
        }

        // The Rigidbody2D on this object or the nearest parent, as Unity attaches it.
        internal Rigidbody2D AttachedBody()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                Rigidbody2D rb = t.gameObject.GetComponent<Rigidbody2D>();
                if (rb != null) return rb;
            }
            return null;
        }

        internal Vector2 WorldPoint(Vector2 local)
        {
            Vector3 w = transform.TransformPoint(new Vector3(local.x + offset.x, local.y + offset.y, 0f));
            return new Vector2(w.x, w.y);
        }
    }

    public partial class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1f, 1f);

        internal override Shape2D GetShape()
        {
            float hx = size.x * 0.5f;
            float hy = size.y * 0.5f;
            return Shape2D.Polygon(new Vector2[]
            {
                WorldPoint(new Vector2(-hx, -hy)),
                WorldPoint(new Vector2(hx, -hy)),
                WorldPoint(new Vector2(hx, hy)),
                WorldPoint(new Vector2(-hx, hy)),
            });
        }
    }

    public partial class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal override Shape2D GetShape()
        {
            Vector3 scale = transform.lossyScale;
            float s = Math.Max(Math.Abs(scale.x), Math.Abs(scale.y));
            return Shape2D.Circle(WorldPoint(new Vector2(0f, 0f)), radius * s);
        }
    }

    public partial class PolygonCollider2D : Collider2D
    {
        Vector2[] localPoints = new Vector2[0];

        // Unity hands out and takes copies of the path.
        public Vector2[] points
        {
            get { return (Vector2[])localPoints.Clone(); }
            set { localPoints = value == null ? new Vector2[0] : (Vector2[])value.Clone(); }
        }

        // Queried by the box around its points.
        internal override Shape2D GetShape()
        {
            if (localPoints.Length == 0) return null;
            Vector2 min = WorldPoint(localPoints[0]);
            Vector2 max = min;
            foreach (Vector2 p in localPoints)
            {
                Vector2 w = WorldPoint(p);
                min = new Vector2(Math.Min(min.x, w.x), Math.Min(min.y, w.y));
                max = new Vector2(Math.Max(max.x, w.x), Math.Max(max.y, w.y));
            }
            // A point inside this box but outside a concave or slanted path still counts as inside
            // here, unlike Unity, which tests the path itself.
            return Shape2D.Polygon(new Vector2[]
            {
                min, new Vector2(max.x, min.y), max, new Vector2(min.x, max.y),
            });
        }
    }
}
