// Stand-in for Unity's coroutines and yield instructions (Unity engine): null, WaitForSeconds,
// WaitForSecondsRealtime, WaitForEndOfFrame, WaitUntil, nested enumerators and coroutines,
// AsyncOperation; resumed by the host's frame.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class YieldInstruction { }

    public abstract partial class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current { get { return null; } }

        public bool MoveNext() { return keepWaiting; }

        public virtual void Reset() { }
    }

    public sealed partial class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public partial class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float until;
        /// <summary>
        /// Time.realtimeSinceStartup in these stubs is the sum of the dt values given to Host.Step,
        /// not the wall clock as in Unity, so this wait ends only after enough stepped time.
        /// </summary>
        public WaitForSecondsRealtime(float time) { until = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting { get { return Time.realtimeSinceStartup < until; } }
    }

    public sealed partial class WaitForEndOfFrame : YieldInstruction { }

    public sealed partial class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return !predicate(); } }
    }

    public partial class AsyncOperation : YieldInstruction
    {
        internal Action run;
        bool done;
        public bool allowSceneActivation = true;

        public bool isDone { get { return done; } }

        public event Action<AsyncOperation> completed;

        internal void Finish()
        {
            done = true;
            completed?.Invoke(this);
        }
    }

    public sealed partial class Coroutine : YieldInstruction
    {
        internal enum Phase { Update, EndOfFrame }

        readonly MonoBehaviour owner;
        internal readonly IEnumerator root;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        object waitingOn;
        float resumeAt;
        internal bool finished;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            root = routine;
            stack.Push(routine);
        }

        internal void Stop()
        {
            finished = true;
            owner.coroutines.Remove(this);
        }

        internal bool ReadyIn(Phase phase)
        {
            if (!owner || !owner.gameObject.activeInHierarchy)
            {
                Stop();
                return false;
            }
            switch (waitingOn)
            {
                case WaitForEndOfFrame _: return phase == Phase.EndOfFrame;
                case WaitForSeconds _: return phase == Phase.Update && Time.time >= resumeAt;
                case Coroutine co: return phase == Phase.Update && co.finished;
                case AsyncOperation op: return phase == Phase.Update && op.isDone;
                case CustomYieldInstruction custom: return phase == Phase.Update && !custom.keepWaiting;
                default: return phase == Phase.Update;
            }
        }

        internal void Advance()
        {
            while (!finished)
            {
                IEnumerator top = stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Stop();
                    return;
                }
                if (!more)
                {
                    stack.Pop();
                    if (stack.Count == 0)
                    {
                        Stop();
                        return;
                    }
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested && !(current is CustomYieldInstruction))
                {
                    stack.Push(nested);
                    continue;
                }
                waitingOn = current;
                if (current is WaitForSeconds wait) resumeAt = Time.time + wait.seconds;
                if (current is CustomYieldInstruction custom && !custom.keepWaiting) continue;
                return;
            }
        }
    }
}
