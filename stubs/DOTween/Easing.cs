// Stand-in for DOTween's easing and value plug-ins (DG.Tweening): the ease curves, interpolation of floats, vectors, colours and angles, shakes and jumps.
using System;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>Ease curves: each maps 0 to 0 and 1 to 1.</summary>
    internal static class Easing
    {
        internal const float DefaultOvershoot = 1.70158f;

        internal static float Evaluate(Ease ease, float t, float overshoot)
        {
            if (t <= 0f) return 0f;
            if (t >= 1f) return 1f;
            switch (ease)
            {
                case Ease.Linear:
                    return t;
                case Ease.InSine:
                    return 1f - (float)Math.Cos(t * Math.PI / 2);
                case Ease.OutSine:
                    return (float)Math.Sin(t * Math.PI / 2);
                case Ease.InOutSine:
                    return (float)(1 - Math.Cos(t * Math.PI)) / 2f;
                case Ease.InQuad:
                    return t * t;
                case Ease.OutQuad:
                    return 1f - (1f - t) * (1f - t);
                case Ease.InOutQuad:
                    return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
                case Ease.OutExpo:
                    return 1f - (float)Math.Pow(2, -10 * t);
                case Ease.InBack:
                    return t * t * ((overshoot + 1f) * t - overshoot);
                case Ease.OutBack:
                {
                    float u = t - 1f;
                    return 1f + u * u * ((overshoot + 1f) * u + overshoot);
                }
                case Ease.InOutBack:
                {
                    float s = overshoot * 1.525f;
                    if (t < 0.5f)
                    {
                        float u = 2f * t;
                        return u * u * ((s + 1f) * u - s) / 2f;
                    }
                    float v = 2f * t - 2f;
                    return (v * v * ((s + 1f) * v + s) + 2f) / 2f;
                }
                case Ease.OutBounce:
                    return Bounce(t);
                case Ease.InOutBounce:
                    return t < 0.5f ? (1f - Bounce(1f - 2f * t)) / 2f : (1f + Bounce(2f * t - 1f)) / 2f;
                case Ease.OutElastic:
                    return (float)(Math.Pow(2, -10 * t) * Math.Sin((10 * t - 0.75) * (2 * Math.PI / 3)) + 1);
                case Ease.OutFlash:
                {
                    // Rises to the end while flashing back toward the start overshoot times, the
                    // flashes shrinking as it nears the end.
                    double flash = Math.Sin(Math.PI * Math.Max(1f, overshoot) * t);
                    return (float)(t + (1 - t) * flash * flash);
                }
                default:
                    return t;
            }
        }

        static float Bounce(float t)
        {
            const float n = 7.5625f;
            const float d = 2.75f;
            if (t < 1f / d) return n * t * t;
            if (t < 2f / d)
            {
                t -= 1.5f / d;
                return n * t * t + 0.75f;
            }
            if (t < 2.5f / d)
            {
                t -= 2.25f / d;
                return n * t * t + 0.9375f;
            }
            t -= 2.625f / d;
            return n * t * t + 0.984375f;
        }
    }

    /// <summary>Unclamped interpolation between a start and an end value.</summary>
    internal static class Lerp
    {
        internal static float Float(float a, float b, float e)
        {
            return a + (b - a) * e;
        }

        internal static Vector2 Vector2(Vector2 a, Vector2 b, float e)
        {
            return new Vector2(a.x + (b.x - a.x) * e, a.y + (b.y - a.y) * e);
        }

        internal static Vector3 Vector3(Vector3 a, Vector3 b, float e)
        {
            return new Vector3(a.x + (b.x - a.x) * e, a.y + (b.y - a.y) * e, a.z + (b.z - a.z) * e);
        }

        internal static Color Color(Color a, Color b, float e)
        {
            return new Color(a.r + (b.r - a.r) * e, a.g + (b.g - a.g) * e, a.b + (b.b - a.b) * e, a.a + (b.a - a.a) * e);
        }

        /// <summary>Euler angles turned the short way round on each axis.</summary>
        internal static Vector3 Euler(Vector3 a, Vector3 b, float e)
        {
            return new Vector3(a.x + Delta(a.x, b.x) * e, a.y + Delta(a.y, b.y) * e, a.z + Delta(a.z, b.z) * e);
        }

        static float Delta(float from, float to)
        {
            float d = (to - from) % 360f;
            if (d > 180f) d -= 360f;
            if (d <= -180f) d += 360f;
            return d;
        }
    }

    /// <summary>
    /// Shakes a position around the value it had when the shake started: the offset changes
    /// vibrato times a second in random directions (randomness degrees off the opposite of the
    /// last one), shrinks to nothing over the duration when fadeOut is set, and the value ends
    /// where it started.
    /// </summary>
    internal sealed class Shake : Tweener
    {
        static System.Random random = new System.Random(7);

        readonly Func<Vector3> getter;
        readonly Action<Vector3> setter;
        readonly float strength;
        readonly int vibrato;
        readonly float randomness;
        readonly bool fadeOut;
        Vector3 start;
        Vector3[] offsets;

        internal Shake(object target, Func<Vector3> getter, Action<Vector3> setter, float duration, float strength, int vibrato, float randomness, bool fadeOut)
        {
            this.target = target;
            this.getter = getter;
            this.setter = setter;
            this.duration = duration;
            this.strength = strength;
            this.vibrato = vibrato;
            this.randomness = randomness;
            this.fadeOut = fadeOut;
            ease = Ease.Linear;
        }

        internal static void Reset()
        {
            random = new System.Random(7);
        }

        internal override void Startup()
        {
            if (TargetDestroyed) return;
            start = getter();
            int points = Math.Max(2, (int)Math.Round(vibrato * duration));
            offsets = new Vector3[points + 1];
            double angle = random.NextDouble() * 360.0;
            for (int i = 1; i < points; i++)
            {
                float scale = fadeOut ? 1f - (float)i / points : 1f;
                double rad = angle * Math.PI / 180.0;
                offsets[i] = new Vector3((float)Math.Cos(rad) * strength * scale, (float)Math.Sin(rad) * strength * scale, 0f);
                angle += 180.0 + (random.NextDouble() * 2.0 - 1.0) * randomness;
            }
        }

        internal override void Apply(float position)
        {
            if (TargetDestroyed) return;
            float p = Easing.Evaluate(ease, position / duration, overshoot) * (offsets.Length - 1);
            int i = Math.Min((int)p, offsets.Length - 2);
            Vector3 offset = Lerp.Vector3(offsets[i], offsets[i + 1], p - i);
            setter(new Vector3(start.x + offset.x, start.y + offset.y, start.z + offset.z));
        }

        internal override void ApplyEnd(bool callbacks)
        {
            if (TargetDestroyed) return;
            setter(start);
        }
    }

    /// <summary>
    /// Builds DOJump: a sequence whose one tween moves from the start to the end while adding
    /// numJumps arcs of jumpPower height; the sequence's ease drives the whole move.
    /// </summary>
    internal static class Jump
    {
        internal static Sequence Make(Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration)
        {
            Vector3 start = default(Vector3);
            int jumps = Math.Max(1, numJumps);
            var move = new ValueTweener<float>(target, () =>
            {
                start = target.position;
                return 0f;
            }, f =>
            {
                if (f >= 1f)
                {
                    target.position = endValue;
                    return;
                }
                Vector3 p = Lerp.Vector3(start, endValue, f);
                float g = f * jumps % 1f;
                p.y += jumpPower * 4f * g * (1f - g);
                target.position = p;
            }, 1f, duration, Lerp.Float);
            move.ease = Ease.Linear;
            Sequence s = DOTween.Sequence();
            s.target = target;
            s.Append(move);
            return s;
        }
    }
}
