// Stand-in for UnityEngine.Events (Unity engine): UnityEvent and UnityAction; runtime listeners are called in the order added.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>
    /// Runtime listeners live outside the event's fields, so a copy made by Instantiate starts with
    /// none, as in Unity, where they are not serialized.
    /// </summary>
    [Serializable]
    public partial class UnityEvent
    {
        private static readonly ConditionalWeakTable<UnityEvent, List<UnityAction>> listeners = new ConditionalWeakTable<UnityEvent, List<UnityAction>>();

        private List<UnityAction> Listeners
        {
            get { return listeners.GetValue(this, e => new List<UnityAction>()); }
        }

        public void AddListener(UnityAction call)
        {
            Listeners.Add(call);
        }

        public void RemoveAllListeners()
        {
            Listeners.Clear();
        }

        // The calls a scene sets on the event in the inspector: serialized, so a copy keeps them; called before the runtime listeners.
        private List<UnityAction> persistentCalls = new List<UnityAction>();

        public void AddPersistentListener(UnityAction call)
        {
            persistentCalls.Add(call);
        }

        /// <summary>Calls the listeners present when the call starts.</summary>
        public void Invoke()
        {
            foreach (UnityAction call in persistentCalls.ToArray())
            {
                call();
            }
            foreach (UnityAction call in Listeners.ToArray())
            {
                call();
            }
        }
    }

    /// <summary>Runtime listeners live outside the event's fields, as for UnityEvent.</summary>
    [Serializable]
    public abstract partial class UnityEvent<T0>
    {
        private static readonly ConditionalWeakTable<UnityEvent<T0>, List<UnityAction<T0>>> listeners = new ConditionalWeakTable<UnityEvent<T0>, List<UnityAction<T0>>>();

        private List<UnityAction<T0>> Listeners
        {
            get { return listeners.GetValue(this, e => new List<UnityAction<T0>>()); }
        }

        public void AddListener(UnityAction<T0> call)
        {
            Listeners.Add(call);
        }

        /// <summary>Calls the listeners present when the call starts.</summary>
        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in Listeners.ToArray())
            {
                call(arg0);
            }
        }
    }

    [Serializable]
    public abstract partial class UnityEvent<T0, T1, T2>
    {
    }
}
