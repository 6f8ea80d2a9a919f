// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour (Unity engine): the component's
// object and its look-ups, enabled with OnEnable/OnDisable, coroutines, Invoke and print.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Component : Object
    {
        internal GameObject attachedTo;

        public GameObject gameObject { get { return attachedTo; } }

        public Transform transform { get { return attachedTo.transform; } }

        public override string name
        {
            get { return attachedTo != null ? attachedTo.name : base.name; }
            set { if (attachedTo != null) attachedTo.name = value; else base.name = value; }
        }

        public string tag
        {
            get { return attachedTo.tag; }
            set { attachedTo.tag = value; }
        }

        public bool CompareTag(string tag) { return attachedTo.CompareTag(tag); }

        public T GetComponent<T>() { return attachedTo.GetComponent<T>(); }

        public Component GetComponent(Type type) { return attachedTo.GetComponent(type); }

        public T[] GetComponents<T>() { return attachedTo.GetComponents<T>(); }

        public T GetComponentInChildren<T>(bool includeInactive = false) { return attachedTo.GetComponentInChildren<T>(includeInactive); }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return attachedTo.GetComponentsInChildren<T>(includeInactive); }

        public T GetComponentInParent<T>() { return attachedTo.GetComponentInParent<T>(); }

        /// <summary>
        /// options is handed on, but GameObject.SendMessage in this stub ignores it, so a message
        /// no method receives logs nothing, unlike Unity, which logs an error under
        /// RequireReceiver.
        /// </summary>
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            attachedTo.SendMessage(methodName, value, options);
        }
    }

    public partial class Behaviour : Component
    {
        bool isEnabled = true;
        internal bool awoken;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                if (awoken && gameObject.activeInHierarchy && !destroyed)
                {
                    Host.Call(this, value ? "OnEnable" : "OnDisable", null);
                }
            }
        }

        public bool isActiveAndEnabled { get { return isEnabled && !destroyed && gameObject.activeInHierarchy; } }
    }

    public partial class MonoBehaviour : Behaviour
    {
        internal bool started;
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(this, routine);
            coroutines.Add(co);
            Host.coroutines.Add(co);
            co.Advance();
            return co;
        }

        public void StopCoroutine(Coroutine routine)
        {
            routine?.Stop();
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.root == routine) co.Stop();
            }
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine co in coroutines.ToArray()) co.Stop();
        }

        public void Invoke(string methodName, float time)
        {
            Host.invokes.Add(new Host.Invocation { target = this, method = methodName, at = Time.time + time, repeat = -1f });
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Host.invokes.Add(new Host.Invocation { target = this, method = methodName, at = Time.time + time, repeat = repeatRate });
        }

        public static void print(object message) { Debug.Log(message); }
    }
}
