// Stand-in for Unity's player loop (Unity engine): the host (the example or a test) runs one frame
// at a time with Host.Step; it calls the messages in Unity's order, runs coroutines and Invoke,
// loads scenes and destroys objects. Also Time and Debug.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static partial class Host
    {
        internal class Invocation
        {
            public MonoBehaviour target;
            public string method;
            public float at;
            public float repeat;
        }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly List<(Object obj, float at)> pendingDestroys = new List<(Object, float)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static int awakeSuspended;
        static float fixedAccumulator;

        public static event Action FixedUpdated;
        public static event Action Updated;
        public static event Action EndOfFrame;
        public static event Action Resetting;

        /// <summary>Runs one frame of dt unscaled seconds.</summary>
        public static void Step(float dt)
        {
            Time.unscaledDeltaTime = dt;
            Time.frameCount++;
            Time.realtimeSinceStartup += dt;
            Time.unscaledTime += dt;
            float scaled = dt * Time.timeScale;
            fixedAccumulator += scaled;
            // Any number of fixed steps may run in one frame here; Unity caps a frame's time at
            // Time.maximumDeltaTime, which bounds how many FixedUpdate calls one long frame
            // causes.
            while (fixedAccumulator >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0f)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                // Time.time keeps the previous frame's value during these fixed steps, while in
                // Unity Time.time returns Time.fixedTime inside FixedUpdate.
                Time.deltaTime = Time.fixedDeltaTime;
                Time.fixedTime += Time.fixedDeltaTime;
                RunStarts();
                Broadcast("FixedUpdate");
                FixedUpdated?.Invoke();
            }
            Time.deltaTime = scaled;
            Time.time += scaled;
            RunStarts();
            Broadcast("Update");
            RunInvokes();
            RunCoroutines(Coroutine.Phase.Update);
            Updated?.Invoke();
            Broadcast("LateUpdate");
            // OnGUI is called once a frame here; Unity can call it several times a frame, once per
            // GUI event such as layout and repaint.
            Broadcast("OnGUI");
            SceneManagement.SceneManager.RunPendingLoads();
            RunCoroutines(Coroutine.Phase.EndOfFrame);
            EndOfFrame?.Invoke();
            // Objects are destroyed at the very end of the frame, after end-of-frame coroutines;
            // Unity destroys them after the Update loop and before rendering, so ahead of
            // WaitForEndOfFrame.
            RunDestroys();
        }

        /// <summary>Clears every scene, object and static state of the engine (for tests).</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (go && go.transform.parent == null) DestroyNow(go);
            }
            objects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            invokes.Clear();
            pendingDestroys.Clear();
            fixedAccumulator = 0f;
            Time.Reset();
            SceneManagement.SceneManager.Reset();
            Resetting?.Invoke();
        }

        static void RunStarts()
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (!mb.started && mb.awoken && mb.isActiveAndEnabled)
                {
                    mb.started = true;
                    Call(mb, "Start", null);
                }
            }
        }

        static void Broadcast(string message)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (mb.started && mb.isActiveAndEnabled) Call(mb, message, null);
            }
        }

        static void RunInvokes()
        {
            foreach (Invocation inv in invokes.ToArray())
            {
                if (!inv.target)
                {
                    invokes.Remove(inv);
                    continue;
                }
                if (Time.time < inv.at) continue;
                if (inv.repeat > 0f) inv.at += inv.repeat;
                else invokes.Remove(inv);
                if (inv.target.isActiveAndEnabled || inv.repeat <= 0f) Call(inv.target, inv.method, null);
            }
        }

        static void RunCoroutines(Coroutine.Phase phase)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.finished) coroutines.Remove(co);
                else if (co.ReadyIn(phase)) co.Advance();
            }
        }

        internal static MethodInfo Find(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1);
                if (found != null) break;
            }
            methods[(type, name)] = found;
            return found;
        }

        /// <summary>Calls a Unity message by name, private too; an IEnumerator result runs as a coroutine.</summary>
        internal static void Call(Behaviour target, string name, object arg)
        {
            MethodInfo m = Find(target.GetType(), name);
            if (m == null) return;
            object result;
            try
            {
                result = m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return;
            }
            if (result is IEnumerator routine && target is MonoBehaviour mb) mb.StartCoroutine(routine);
        }

        /// <summary>Awake and OnEnable for a component on an active object.</summary>
        internal static void Awaken(Component c)
        {
            if (awakeSuspended > 0 || !(c is Behaviour b) || b.destroyed) return;
            if (!b.awoken)
            {
                b.awoken = true;
                Call(b, "Awake", null);
            }
            if (b.enabled && !b.destroyed && b.gameObject.activeInHierarchy) Call(b, "OnEnable", null);
        }

        /// <summary>Holds Awake back while a scene or a copy is being put together, as Unity's loader does.</summary>
        internal static void SuspendAwake() { awakeSuspended++; }

        internal static void ResumeAwake(IEnumerable<GameObject> built)
        {
            awakeSuspended--;
            if (awakeSuspended > 0) return;
            foreach (GameObject go in built.ToArray())
            {
                if (go && go.activeInHierarchy) AwakenTree(go);
            }
        }

        static void AwakenTree(GameObject go)
        {
            foreach (Component c in go.components.ToArray()) Awaken(c);
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (child.gameObject.activeSelf) AwakenTree(child.gameObject);
            }
        }

        static void DisableTree(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c is Behaviour b && b.awoken && b.enabled) Call(b, "OnDisable", null);
                if (c is MonoBehaviour mb) mb.StopAllCoroutines();
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (child.gameObject.activeSelf) DisableTree(child.gameObject);
            }
        }

        internal static void ActivationChanged(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (now == wasActive || awakeSuspended > 0) return;
            if (now) AwakenTree(go);
            else DisableTree(go);
        }

        internal static void ScheduleDestroy(Object obj, float t)
        {
            pendingDestroys.Add((obj, Time.time + t));
        }

        static void RunDestroys()
        {
            foreach (var pending in pendingDestroys.ToArray())
            {
                if (pending.at > Time.time) continue;
                pendingDestroys.Remove(pending);
                if (pending.obj) DestroyNow(pending.obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) DisableTree(go);
                DestroyTree(go);
                Transform t = go.transform;
                if (t.parent != null)
                {
                    t.parent.children.Remove(t);
                    t.parent.ChildrenChanged();
                }
                else go.sceneData?.roots.Remove(go);
            }
            else if (obj is Component c)
            {
                if (c is Behaviour b && b.awoken && b.enabled && b.gameObject.activeInHierarchy) Call(b, "OnDisable", null);
                DestroyComponent(c);
                c.gameObject.components.Remove(c);
            }
            else
            {
                // Any other object is only marked destroyed; in Unity a ScriptableObject also gets
                // OnDisable and OnDestroy.
                obj.destroyed = true;
            }
        }

        static void DestroyTree(GameObject go)
        {
            foreach (Transform child in go.transform.children.ToArray()) DestroyTree(child.gameObject);
            foreach (Component c in go.components.ToArray()) DestroyComponent(c);
            go.destroyed = true;
            objects.Remove(go);
        }

        static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                mb.StopAllCoroutines();
                if (mb.awoken) Call(mb, "OnDestroy", null);
                behaviours.Remove(mb);
                invokes.RemoveAll(i => i.target == mb);
            }
            c.destroyed = true;
        }
    }

    public static partial class Time
    {
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float fixedTime { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;

        internal static void Reset()
        {
            deltaTime = unscaledDeltaTime = time = unscaledTime = fixedTime = realtimeSinceStartup = 0f;
            frameCount = 0;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
        }
    }

    public static partial class Debug
    {
        /// <summary>
        /// A settable field that starts false here; in Unity it is read-only and true in the Editor
        /// and development builds.
        /// </summary>
        public static bool isDebugBuild;

        public static void Log(object message) { Console.WriteLine(message); }

        public static void LogWarning(object message) { Console.WriteLine(message); }

        /// <summary>
        /// Warnings, errors and exceptions all go to the console like Log, with no log type, unlike
        /// Unity.
        /// </summary>
        public static void LogError(object message) { Console.WriteLine(message); }

        public static void LogException(Exception exception) { Console.WriteLine(exception); }

        /// <summary>
        /// These DrawRay and DrawLine overloads draw nothing here; in Unity they draw lines in the
        /// Scene view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir) { }

        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }

        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }

        public static void DrawLine(Vector3 start, Vector3 end) { }

        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
    }
}
