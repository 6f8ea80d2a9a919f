// Stand-in for UnityEngine.Physics2D (Unity engine): ray, box-cast and overlap queries against the
// enabled colliders of active objects (triggers included; a cast starting inside a collider hits it
// at distance 0 or passes it by, as the project's queriesStartInColliders says), and Simulate.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static partial class Physics2D
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        internal static readonly Vector2 gravity = new Vector2(0f, -9.81f);

        // Enabled colliders with a shape on active, live objects whose layer is in the mask.
        internal static List<(Collider2D collider, Shape2D shape)> Candidates(int layerMask)
        {
            var found = new List<(Collider2D, Shape2D)>();
            foreach (Collider2D c in Object.FindObjectsOfType<Collider2D>())
            {
                if (!c || !c.enabled || !c.gameObject.activeInHierarchy) continue;
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                Shape2D s = c.GetShape();
                if (s != null) found.Add((c, s));
            }
            return found;
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
        {
            return Raycast(origin, direction, float.PositiveInfinity, DefaultRaycastLayers);
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance)
        {
            return Raycast(origin, direction, distance, DefaultRaycastLayers);
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            var best = new RaycastHit2D();
            bool zero = direction.x == 0f && direction.y == 0f;
            Vector2 dir = zero ? direction : direction.normalized;
            foreach (var (c, s) in Candidates(layerMask))
            {
                if (s.Contains(origin))
                {
                    // Started inside: a hit at the origin, nothing can be nearer; or no hit at all.
                    if (!ProjectSettings.queriesStartInColliders) continue;
                    return new RaycastHit2D { collider = c, point = origin, normal = -dir, distance = 0f };
                }
                if (zero) continue;
                if (s.RayEntry(origin, dir, distance, out float t, out Vector2 n) && (!best || t < best.distance))
                {
                    best = new RaycastHit2D { collider = c, point = origin + dir * t, normal = n, distance = t };
                }
            }
            return best;
        }

        public static RaycastHit2D BoxCast(Vector2 origin, Vector2 size, float angle, Vector2 direction, float distance, int layerMask)
        {
            var best = new RaycastHit2D();
            Vector2 dir = direction.normalized;
            Shape2D box = Shape2D.Box(origin, size, angle);
            foreach (var (c, s) in Candidates(layerMask))
            {
                if (box.Overlaps(s, 0f))
                {
                    if (!ProjectSettings.queriesStartInColliders) continue;
                    return new RaycastHit2D { collider = c, point = s.ClosestPoint(origin), normal = -dir, distance = 0f };
                }
                if (dir.x == 0f && dir.y == 0f) continue;
                if (s.BoxSweep(box, dir, distance, out float t, out Vector2 n) && (!best || t < best.distance))
                {
                    best = new RaycastHit2D { collider = c, point = s.ClosestPoint(origin + dir * t), normal = n, distance = t };
                }
            }
            return best;
        }

        public static Collider2D OverlapPoint(Vector2 point, int layerMask)
        {
            foreach (var (c, s) in Candidates(layerMask))
            {
                if (s.Contains(point)) return c;
            }
            return null;
        }

        public static Collider2D OverlapArea(Vector2 pointA, Vector2 pointB, int layerMask)
        {
            Collider2D[] all = OverlapAreaAll(pointA, pointB, layerMask);
            return all.Length > 0 ? all[0] : null;
        }

        public static Collider2D[] OverlapAreaAll(Vector2 pointA, Vector2 pointB, int layerMask)
        {
            Vector2 min = new Vector2(Math.Min(pointA.x, pointB.x), Math.Min(pointA.y, pointB.y));
            Vector2 max = new Vector2(Math.Max(pointA.x, pointB.x), Math.Max(pointA.y, pointB.y));
            Shape2D area = Shape2D.Box((min + max) * 0.5f, max - min, 0f);
            return Overlapping(area, layerMask);
        }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask)
        {
            return Overlapping(Shape2D.Circle(point, radius), layerMask);
        }

        static Collider2D[] Overlapping(Shape2D area, int layerMask)
        {
            var found = new List<Collider2D>();
            foreach (var (c, s) in Candidates(layerMask))
            {
                if (area.Overlaps(s, 0f)) found.Add(c);
            }
            return found.ToArray();
        }

        public static bool Simulate(float step)
        {
            PhysicsWorld2D.scriptFrame = Time.frameCount;
            PhysicsWorld2D.Step(step);
            return true;
        }
    }
}
