// Stand-in for More Effective Coroutines (MEC): Timing runs IEnumerator<float> coroutines on the host's frame; the float yielded is the time to resume at.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MEC
{
    /// <summary>Update runs on scaled time, RealtimeUpdate on unscaled time; both after the frame's Update calls.</summary>
    public enum Segment
    {
        Update,
        RealtimeUpdate
    }

    public struct CoroutineHandle
    {
        internal readonly int id;

        internal CoroutineHandle(int id)
        {
            this.id = id;
        }

        public static bool operator ==(CoroutineHandle a, CoroutineHandle b)
        {
            return a.id == b.id;
        }

        public static bool operator !=(CoroutineHandle a, CoroutineHandle b)
        {
            return a.id != b.id;
        }
    }

    /// <summary>
    /// A coroutine runs its first step at once; afterwards it runs once a frame, on the host's
    /// Update hook, when its segment's clock has reached the time it yielded
    /// (float.NegativeInfinity: the next frame) or when what it waits on with WaitUntilDone is done.
    /// </summary>
    public static class Timing
    {
        sealed class Routine
        {
            internal int id;
            internal IEnumerator<float> body;
            internal Segment segment;
            internal float resumeAt;
            internal Func<bool> waitUntil;
            internal int lastFrame;
            internal bool done;
        }

        public const float WaitForOneFrame = float.NegativeInfinity;

        static readonly List<Routine> routines = new List<Routine>();
        static readonly Dictionary<int, Routine> byId = new Dictionary<int, Routine>();
        static int nextId;
        static bool hooked;
        static Segment currentSegment;
        static Func<bool> pendingWait;

        public static CoroutineHandle RunCoroutine(IEnumerator<float> coroutine)
        {
            return RunCoroutine(coroutine, Segment.Update);
        }

        public static CoroutineHandle RunCoroutine(IEnumerator<float> coroutine, Segment segment)
        {
            if (coroutine == null) return default(CoroutineHandle);
            Hook();
            var routine = new Routine { id = ++nextId, body = coroutine, segment = segment };
            routines.Add(routine);
            byId[routine.id] = routine;
            Step(routine);
            return new CoroutineHandle(routine.id);
        }

        /// <summary>The time to resume at: the running segment's clock plus the seconds.</summary>
        public static float WaitForSeconds(float waitTime)
        {
            return Clock(currentSegment) + waitTime;
        }

        public static float WaitUntilDone(CoroutineHandle otherCoroutine)
        {
            pendingWait = () => !IsRunning(otherCoroutine);
            return float.NaN;
        }

        public static float WaitUntilDone(AsyncOperation operation)
        {
            pendingWait = () => operation == null || operation.isDone;
            return float.NaN;
        }

        public static float WaitUntilDone(CustomYieldInstruction operation)
        {
            pendingWait = () => operation == null || !operation.keepWaiting;
            return float.NaN;
        }

        /// <summary>Ends the coroutine; returns how many were ended (0 or 1).</summary>
        public static int KillCoroutines(CoroutineHandle handle)
        {
            if (!byId.TryGetValue(handle.id, out Routine routine) || routine.done) return 0;
            End(routine);
            return 1;
        }

        static bool IsRunning(CoroutineHandle handle)
        {
            return byId.TryGetValue(handle.id, out Routine routine) && !routine.done;
        }

        static float Clock(Segment segment)
        {
            return segment == Segment.RealtimeUpdate ? Time.unscaledTime : Time.time;
        }

        static void Hook()
        {
            if (hooked) return;
            hooked = true;
            DG.Tweening.TweenManager.Hook();
            Host.Updated += Update;
            Host.Resetting += Clear;
        }

        static void Step(Routine routine)
        {
            Segment outerSegment = currentSegment;
            currentSegment = routine.segment;
            pendingWait = null;
            bool more;
            try
            {
                more = routine.body.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            currentSegment = outerSegment;
            routine.lastFrame = Time.frameCount;
            Func<bool> wait = pendingWait;
            pendingWait = null;
            if (!more || routine.done)
            {
                End(routine);
                return;
            }
            float resumeAt = routine.body.Current;
            if (float.IsNaN(resumeAt))
            {
                routine.waitUntil = wait;
                routine.resumeAt = float.NegativeInfinity;
            }
            else
            {
                routine.resumeAt = resumeAt;
            }
        }

        static void End(Routine routine)
        {
            routine.done = true;
            routines.Remove(routine);
            byId.Remove(routine.id);
        }

        /// <summary>
        /// Runs every coroutine that is due, at most once each; passes repeat so that one waiting on
        /// a coroutine that ended in this frame resumes in this frame too.
        /// </summary>
        static void Update()
        {
            bool stepped = true;
            while (stepped)
            {
                stepped = false;
                foreach (Routine routine in routines.ToArray())
                {
                    if (routine.done || routine.lastFrame == Time.frameCount || !Due(routine)) continue;
                    Step(routine);
                    stepped = true;
                }
            }
        }

        static bool Due(Routine routine)
        {
            if (routine.waitUntil == null)
            {
                float now = Clock(routine.segment);
                // A little slack, so that sums of frame times that land a hair short still count.
                return routine.resumeAt <= now + 1e-4f + Math.Abs(now) * 1e-6f;
            }
            bool ready;
            try
            {
                ready = routine.waitUntil();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                ready = true;
            }
            if (ready) routine.waitUntil = null;
            return ready;
        }

        static void Clear()
        {
            foreach (Routine routine in routines) routine.done = true;
            routines.Clear();
            byId.Clear();
            pendingWait = null;
            currentSegment = Segment.Update;
        }
    }
}
