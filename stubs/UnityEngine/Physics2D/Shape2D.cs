// Stand-in helper for Unity's 2D physics engine: world shapes (convex polygon or circle) with point,
// overlap, ray and box-sweep tests used by Physics2D's queries and contact messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    internal sealed partial class Shape2D
    {
        public bool isCircle;
        public Vector2 center;
        public float radius;
        public Vector2[] poly; // convex, counter-clockwise
        public Vector2 min;
        public Vector2 max;

        public static Shape2D Circle(Vector2 c, float r)
        {
            var s = new Shape2D();
            s.isCircle = true;
            s.center = c;
            s.radius = r;
            s.min = new Vector2(c.x - r, c.y - r);
            s.max = new Vector2(c.x + r, c.y + r);
            return s;
        }

        public static Shape2D Polygon(Vector2[] pts)
        {
            var s = new Shape2D();
            float area = 0f;
            for (int i = 0; i < pts.Length; i++)
            {
                area += Cross(pts[i], pts[(i + 1) % pts.Length]);
            }
            if (area < 0f) Array.Reverse(pts);
            s.poly = pts;
            s.min = pts[0];
            s.max = pts[0];
            float cx = 0f, cy = 0f;
            foreach (Vector2 p in pts)
            {
                s.min = new Vector2(Math.Min(s.min.x, p.x), Math.Min(s.min.y, p.y));
                s.max = new Vector2(Math.Max(s.max.x, p.x), Math.Max(s.max.y, p.y));
                cx += p.x;
                cy += p.y;
            }
            s.center = new Vector2(cx / pts.Length, cy / pts.Length);
            return s;
        }

        public static Shape2D Box(Vector2 c, Vector2 size, float angleDeg)
        {
            float hx = Math.Abs(size.x) * 0.5f, hy = Math.Abs(size.y) * 0.5f;
            double a = angleDeg * Math.PI / 180.0;
            float cos = (float)Math.Cos(a), sin = (float)Math.Sin(a);
            var pts = new Vector2[4];
            float[] xs = { -hx, hx, hx, -hx };
            float[] ys = { -hy, -hy, hy, hy };
            for (int i = 0; i < 4; i++)
            {
                pts[i] = new Vector2(c.x + xs[i] * cos - ys[i] * sin, c.y + xs[i] * sin + ys[i] * cos);
            }
            return Polygon(pts);
        }

        static float Cross(Vector2 a, Vector2 b) { return a.x * b.y - a.y * b.x; }

        static float Dot(Vector2 a, Vector2 b) { return a.x * b.x + a.y * b.y; }

        static Vector2 OutwardNormal(Vector2 a, Vector2 b)
        {
            float ex = b.x - a.x, ey = b.y - a.y;
            float len = (float)Math.Sqrt(ex * ex + ey * ey);
            if (len == 0f) return new Vector2(0f, 0f);
            return new Vector2(ey / len, -ex / len);
        }

        public bool Contains(Vector2 p)
        {
            if (isCircle)
            {
                float dx = p.x - center.x, dy = p.y - center.y;
                return dx * dx + dy * dy <= radius * radius;
            }
            for (int i = 0; i < poly.Length; i++)
            {
                Vector2 a = poly[i], b = poly[(i + 1) % poly.Length];
                if (Dot(OutwardNormal(a, b), p - a) > 1e-6f) return false;
            }
            return true;
        }

        public Vector2 ClosestPoint(Vector2 p)
        {
            if (isCircle)
            {
                Vector2 d = p - center;
                float len = (float)Math.Sqrt(d.x * d.x + d.y * d.y);
                if (len <= radius) return p;
                return center + d * (radius / len);
            }
            if (Contains(p)) return p;
            Vector2 best = poly[0];
            float bestDist = float.MaxValue;
            for (int i = 0; i < poly.Length; i++)
            {
                Vector2 q = ClosestOnSegment(poly[i], poly[(i + 1) % poly.Length], p);
                float d = (q - p).sqrMagnitude;
                if (d < bestDist)
                {
                    bestDist = d;
                    best = q;
                }
            }
            return best;
        }

        static Vector2 ClosestOnSegment(Vector2 a, Vector2 b, Vector2 p)
        {
            Vector2 ab = b - a;
            float l2 = Dot(ab, ab);
            if (l2 == 0f) return a;
            float t = Math.Max(0f, Math.Min(1f, Dot(p - a, ab) / l2));
            return a + ab * t;
        }

        // Whether the shapes overlap or lie within margin of each other.
        public bool Overlaps(Shape2D o, float margin)
        {
            if (min.x > o.max.x + margin || o.min.x > max.x + margin || min.y > o.max.y + margin || o.min.y > max.y + margin) return false;
            if (isCircle && o.isCircle)
            {
                float r = radius + o.radius + margin;
                return (center - o.center).sqrMagnitude <= r * r;
            }
            if (isCircle || o.isCircle)
            {
                Shape2D c = isCircle ? this : o;
                Shape2D p = isCircle ? o : this;
                float r = c.radius + margin;
                return (p.ClosestPoint(c.center) - c.center).sqrMagnitude <= r * r;
            }
            return !Separated(poly, o.poly, margin) && !Separated(o.poly, poly, margin);
        }

        static bool Separated(Vector2[] a, Vector2[] b, float margin)
        {
            for (int i = 0; i < a.Length; i++)
            {
                Vector2 n = OutwardNormal(a[i], a[(i + 1) % a.Length]);
                float edge = Dot(n, a[i]);
                float lowest = float.MaxValue;
                foreach (Vector2 p in b) lowest = Math.Min(lowest, Dot(n, p));
                if (lowest - edge > margin) return true;
            }
            return false;
        }

        // Ray from outside the shape: the entry distance along the unit direction, within maxDistance.
        public bool RayEntry(Vector2 origin, Vector2 dir, float maxDistance, out float distance, out Vector2 normal)
        {
            distance = 0f;
            normal = new Vector2(0f, 0f);
            if (isCircle)
            {
                Vector2 m = origin - center;
                float b = Dot(m, dir);
                float c = Dot(m, m) - radius * radius;
                float disc = b * b - c;
                if (disc < 0f) return false;
                float t = -b - (float)Math.Sqrt(disc);
                if (t < 0f || t > maxDistance) return false;
                distance = t;
                Vector2 hit = origin + dir * t;
                normal = (hit - center).normalized;
                return true;
            }
            float enter = 0f, exit = maxDistance;
            bool entered = false;
            for (int i = 0; i < poly.Length; i++)
            {
                Vector2 a = poly[i];
                Vector2 n = OutwardNormal(a, poly[(i + 1) % poly.Length]);
                float num = Dot(n, a - origin);
                float den = Dot(n, dir);
                if (den == 0f)
                {
                    if (num < 0f) return false;
                    continue;
                }
                float t = num / den;
                if (den < 0f)
                {
                    if (t >= enter)
                    {
                        enter = t;
                        normal = n;
                        entered = true;
                    }
                }
                else if (t < exit)
                {
                    exit = t;
                }
                if (enter > exit) return false;
            }
            if (!entered) return false;
            distance = enter;
            return true;
        }

        // Sweeps the box from its centre along the unit direction; distance travelled before touching.
        public bool BoxSweep(Shape2D box, Vector2 dir, float maxDistance, out float distance, out Vector2 normal)
        {
            // The Minkowski sum of this shape and the box mirrored about its centre, hit by a ray from the centre.
            var offsets = new List<Vector2>();
            foreach (Vector2 p in box.poly) offsets.Add(box.center - p);
            if (!isCircle)
            {
                var pts = new List<Vector2>();
                foreach (Vector2 p in poly)
                {
                    foreach (Vector2 d in offsets) pts.Add(p + d);
                }
                return Polygon(Hull(pts)).RayEntry(box.center, dir, maxDistance, out distance, out normal);
            }
            // A circle: the rounded polygon is the union of the core polygon, its edges pushed out by
            // the radius, and circles at its corners.
            var corePts = new List<Vector2>();
            foreach (Vector2 d in offsets) corePts.Add(center + d);
            Shape2D core = Polygon(Hull(corePts));
            var pieces = new List<Shape2D> { core };
            for (int i = 0; i < core.poly.Length; i++)
            {
                Vector2 a = core.poly[i], b = core.poly[(i + 1) % core.poly.Length];
                Vector2 n = OutwardNormal(a, b) * radius;
                pieces.Add(Polygon(new Vector2[] { a, b, b + n, a + n }));
                pieces.Add(Circle(a, radius));
            }
            bool found = false;
            distance = 0f;
            normal = new Vector2(0f, 0f);
            foreach (Shape2D piece in pieces)
            {
                if (piece.RayEntry(box.center, dir, maxDistance, out float t, out Vector2 n) && (!found || t < distance))
                {
                    found = true;
                    distance = t;
                    normal = n;
                }
            }
            return found;
        }

        static Vector2[] Hull(List<Vector2> pts)
        {
            pts.Sort((a, b) => a.x != b.x ? a.x.CompareTo(b.x) : a.y.CompareTo(b.y));
            var hull = new List<Vector2>();
            for (int pass = 0; pass < 2; pass++)
            {
                int start = hull.Count;
                for (int k = 0; k < pts.Count; k++)
                {
                    Vector2 p = pass == 0 ? pts[k] : pts[pts.Count - 1 - k];
                    while (hull.Count >= start + 2 && Cross(hull[hull.Count - 1] - hull[hull.Count - 2], p - hull[hull.Count - 2]) <= 0f)
                    {
                        hull.RemoveAt(hull.Count - 1);
                    }
                    hull.Add(p);
                }
                hull.RemoveAt(hull.Count - 1);
            }
            return hull.ToArray();
        }
    }
}
