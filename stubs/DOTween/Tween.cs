// Stand-in for DOTween's tween types (DG.Tweening): Tween, Tweener, Sequence, Ease, TweenCallback and DOTween; a small working tween engine run by the host's frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease
    {
        Linear,
        InSine,
        OutSine,
        InOutSine,
        InQuad,
        OutQuad,
        InOutQuad,
        OutExpo,
        InBack,
        OutBack,
        InOutBack,
        OutBounce,
        InOutBounce,
        OutElastic,
        OutFlash
    }

    /// <summary>
    /// A tween or sequence. It waits its delay, then runs for its duration; a top-level one advances
    /// once per frame (from the frame after it was made) and is killed when it completes or its
    /// target is destroyed.
    /// </summary>
    public abstract class Tween
    {
        public float timeScale = 1f;

        internal object target;
        internal float duration;
        internal float delay;
        internal Ease ease;
        internal float overshoot = Easing.DefaultOvershoot;
        internal bool unscaled;
        internal TweenCallback onComplete;
        internal Sequence parent;
        internal bool active = true;
        internal bool started;
        internal bool complete;
        internal float elapsed;
        internal float delayElapsed;
        internal int createdFrame;

        internal Tween()
        {
            createdFrame = Time.frameCount;
            TweenManager.Add(this);
        }

        /// <summary>Length including the delay, as placed in a sequence.</summary>
        internal float FullDuration { get { return delay + duration; } }

        internal bool TargetDestroyed
        {
            get { return target is UnityEngine.Object o && !o; }
        }

        internal abstract void Startup();

        /// <summary>Moves to a position inside the running part (0 to duration), by the eased fraction.</summary>
        internal abstract void Apply(float position);

        /// <summary>Sets the end values (a sequence runs its tweens to their ends, with their OnComplete when callbacks is set).</summary>
        internal abstract void ApplyEnd(bool callbacks);

        /// <summary>Advances a top-level tween by dt seconds.</summary>
        internal void Advance(float dt)
        {
            Goto(delayElapsed + elapsed + dt, true);
        }

        /// <summary>Moves to a time measured from the start of the delay; fires OnComplete when callbacks is set.</summary>
        internal void Goto(float time, bool callbacks)
        {
            if (complete || !active) return;
            if (time < delay)
            {
                delayElapsed = Math.Max(time, 0f);
                return;
            }
            delayElapsed = delay;
            if (!started)
            {
                started = true;
                Startup();
            }
            elapsed = time - delay;
            if (elapsed < duration)
            {
                Apply(elapsed);
                return;
            }
            elapsed = duration;
            Finish(callbacks);
        }

        /// <summary>Jumps to the end values and marks the tween complete.</summary>
        internal void Finish(bool callbacks)
        {
            if (complete) return;
            if (!started)
            {
                started = true;
                Startup();
            }
            ApplyEnd(callbacks);
            complete = true;
            if (parent == null) Deactivate();
            if (callbacks && onComplete != null)
            {
                try
                {
                    onComplete();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        internal virtual void Deactivate()
        {
            active = false;
        }

        internal void KillInternal(bool completeFirst)
        {
            if (!active || parent != null) return;
            if (completeFirst) Finish(true);
            Deactivate();
        }
    }

    public abstract class Tweener : Tween
    {
    }

    /// <summary>A tweener that reads a value when it starts and writes the eased value each frame.</summary>
    internal sealed class ValueTweener<T> : Tweener
    {
        readonly Func<T> getter;
        readonly Action<T> setter;
        readonly Func<T, T, float, T> lerp;
        readonly T endValue;
        T startValue;

        internal ValueTweener(object target, Func<T> getter, Action<T> setter, T endValue, float duration, Func<T, T, float, T> lerp)
        {
            this.target = target;
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.duration = duration;
            this.lerp = lerp;
            ease = Ease.OutQuad;
        }

        internal override void Startup()
        {
            if (!TargetDestroyed) startValue = getter();
        }

        internal override void Apply(float position)
        {
            if (TargetDestroyed) return;
            setter(lerp(startValue, endValue, Easing.Evaluate(ease, position / duration, overshoot)));
        }

        internal override void ApplyEnd(bool callbacks)
        {
            if (TargetDestroyed) return;
            setter(endValue);
        }
    }

    /// <summary>
    /// Tweens placed on a timeline: Append puts one after everything so far, Join starts one with
    /// the last appended or joined. Each starts (reads its start value) when the timeline reaches it.
    /// </summary>
    public sealed class Sequence : Tween
    {
        readonly List<(Tween tween, float at)> children = new List<(Tween, float)>();
        float lastInsert;

        internal Sequence()
        {
            ease = Ease.Linear;
        }

        public Sequence Append(Tween t)
        {
            return Insert(duration, t);
        }

        public Sequence Join(Tween t)
        {
            return Insert(lastInsert, t);
        }

        Sequence Insert(float at, Tween t)
        {
            if (t == null || !t.active || t.parent != null || t == this) return this;
            TweenManager.Remove(t);
            t.parent = this;
            children.Add((t, at));
            lastInsert = at;
            duration = Math.Max(duration, at + t.FullDuration);
            return this;
        }

        internal override void Startup()
        {
        }

        internal override void Apply(float position)
        {
            float eased = duration > 0f ? Easing.Evaluate(ease, position / duration, overshoot) * duration : 0f;
            foreach (var (tween, at) in children.ToArray())
            {
                if (eased >= at) tween.Goto(Math.Min(eased, duration) - at, true);
            }
        }

        internal override void ApplyEnd(bool callbacks)
        {
            foreach (var (tween, at) in children.ToArray())
            {
                tween.Goto(tween.FullDuration, callbacks);
            }
        }

        internal override void Deactivate()
        {
            active = false;
            foreach (var (tween, at) in children) tween.Deactivate();
        }
    }

    /// <summary>Keeps the running top-level tweens and advances them on the host's Update hook.</summary>
    internal static class TweenManager
    {
        static readonly List<Tween> tweens = new List<Tween>();
        static bool hooked;

        /// <summary>Subscribes to the host's hooks once; MEC calls it first so tweens always advance before MEC coroutines.</summary>
        internal static void Hook()
        {
            if (hooked) return;
            hooked = true;
            Host.Updated += Update;
            Host.Resetting += Clear;
        }

        internal static void Add(Tween t)
        {
            Hook();
            tweens.Add(t);
        }

        internal static void Remove(Tween t)
        {
            tweens.Remove(t);
        }

        internal static int KillByTarget(object target, bool complete)
        {
            int killed = 0;
            foreach (Tween t in tweens.ToArray())
            {
                if (t.active && ReferenceEquals(t.target, target))
                {
                    t.KillInternal(complete);
                    killed++;
                }
            }
            return killed;
        }

        static void Update()
        {
            foreach (Tween t in tweens.ToArray())
            {
                if (!t.active || t.parent != null)
                {
                    tweens.Remove(t);
                    continue;
                }
                if (t.createdFrame == Time.frameCount) continue;
                if (t.TargetDestroyed)
                {
                    t.Deactivate();
                    tweens.Remove(t);
                    continue;
                }
                float dt = (t.unscaled ? Time.unscaledDeltaTime : Time.deltaTime) * t.timeScale;
                try
                {
                    t.Advance(dt);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    t.Deactivate();
                }
                if (!t.active) tweens.Remove(t);
            }
        }

        static void Clear()
        {
            foreach (Tween t in tweens) t.Deactivate();
            tweens.Clear();
            Shake.Reset();
        }
    }

    public static class DOTween
    {
        public static Sequence Sequence()
        {
            return new Sequence();
        }

        public static Tweener To(Core.DOGetter<float> getter, Core.DOSetter<float> setter, float endValue, float duration)
        {
            return new ValueTweener<float>(null, () => getter(), v => setter(v), endValue, duration, Lerp.Float);
        }
    }
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);
}
