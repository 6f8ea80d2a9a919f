// Stand-in for UnityEngine.Input and UnityEngine.Event (Unity engine): keys, virtual buttons, axes and the
// mouse as the host sets them each frame; presses and releases count for the frame they were set in.
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> up = new HashSet<KeyCode>();
        static readonly HashSet<string> buttonsHeld = new HashSet<string>();
        static readonly HashSet<string> buttonsDown = new HashSet<string>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static string[] joystickNames = new string[0];
        static Vector3 mouse;
        internal static bool mouseMoved;

        // Host side: the keys (and mouse buttons, as KeyCode.Mouse0..6) held from now on. Keys that were
        // not held before count as pressed, keys no longer held as released, until the end of the frame.
        public static void SetKeys(IEnumerable<KeyCode> keysHeld)
        {
            var now = new HashSet<KeyCode>(keysHeld);
            foreach (KeyCode k in now)
            {
                if (!held.Contains(k)) down.Add(k);
            }
            foreach (KeyCode k in held)
            {
                if (!now.Contains(k)) up.Add(k);
            }
            held.Clear();
            held.UnionWith(now);
        }

        // Host side: a virtual button (Input Manager name) held or not; pressing counts for this frame.
        public static void SetButton(string buttonName, bool isHeld)
        {
            if (isHeld)
            {
                if (buttonsHeld.Add(buttonName)) buttonsDown.Add(buttonName);
            }
            else
            {
                buttonsHeld.Remove(buttonName);
            }
        }

        // Host side: an axis' value until set again; GetAxis and GetAxisRaw both give it.
        public static void SetAxis(string axisName, float value)
        {
            axes[axisName] = value;
        }

        // Host side: the names GetJoystickNames gives (none at first).
        public static void SetJoystickNames(params string[] names)
        {
            joystickNames = names ?? new string[0];
        }

        // The characters typed this frame (the host sets them; gone at the end of the frame).
        public static string inputString { get; set; } = "";

        public static Vector3 mousePosition
        {
            get { return mouse; }
            set
            {
                if (value != mouse) mouseMoved = true;
                mouse = value;
            }
        }

        public static bool GetKey(KeyCode key) { return held.Contains(key); }

        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }

        public static bool GetMouseButton(int button) { return held.Contains(KeyCode.Mouse0 + button); }

        public static bool GetMouseButtonUp(int button) { return up.Contains(KeyCode.Mouse0 + button); }

        public static bool anyKey { get { return held.Count > 0; } }

        public static bool anyKeyDown { get { return down.Count > 0; } }

        // A button is held by the host or by one of its keys in the project's Input Manager settings.
        public static bool GetButton(string buttonName)
        {
            return buttonsHeld.Contains(buttonName) || System.Array.Exists(ProjectSettings.Keys(buttonName), held.Contains);
        }

        public static bool GetButtonDown(string buttonName)
        {
            return buttonsDown.Contains(buttonName) || System.Array.Exists(ProjectSettings.Keys(buttonName), down.Contains);
        }

        public static float GetAxis(string axisName)
        {
            ProjectSettings.Keys(axisName);
            return axes.TryGetValue(axisName, out float v) ? v : 0f;
        }

        public static float GetAxisRaw(string axisName) { return GetAxis(axisName); }

        public static string[] GetJoystickNames() { return (string[])joystickNames.Clone(); }

        internal static bool AnyKeyboardEvent()
        {
            foreach (KeyCode k in down) if (!IsMouse(k) && k < KeyCode.JoystickButton0) return true;
            foreach (KeyCode k in up) if (!IsMouse(k) && k < KeyCode.JoystickButton0) return true;
            return false;
        }

        internal static bool AnyMouseEvent()
        {
            if (mouseMoved) return true;
            foreach (KeyCode k in down) if (IsMouse(k)) return true;
            foreach (KeyCode k in up) if (IsMouse(k)) return true;
            return false;
        }

        static bool IsMouse(KeyCode k) { return k >= KeyCode.Mouse0 && k <= KeyCode.Mouse6; }

        // End of frame: presses and releases have had their frame.
        internal static void EndFrame()
        {
            down.Clear();
            up.Clear();
            buttonsDown.Clear();
            mouseMoved = false;
            inputString = "";
        }

        internal static void Clear()
        {
            held.Clear();
            EndFrame();
            buttonsHeld.Clear();
            axes.Clear();
            joystickNames = new string[0];
            mouse = Vector3.zero;
        }
    }

    // The GUI event OnGUI sees: a key or mouse event when the host pressed or released one this frame.
    public sealed partial class Event
    {
        static readonly Event instance = new Event();

        public static Event current { get { return instance; } }

        public bool isKey { get { return Input.AnyKeyboardEvent(); } }

        public bool isMouse { get { return Input.AnyMouseEvent(); } }
    }
}
