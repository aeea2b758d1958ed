// Stand-in for Unity's Input: key, button and mouse states are set through StandInEngine; axes come from the arrow keys.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public partial struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
        public int tapCount { get; set; }
    }

    public static partial class Input
    {
        internal static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> s_Now = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> s_Last = new HashSet<KeyCode>();
        internal static readonly HashSet<string> s_Buttons = new HashSet<string>();
        internal static readonly HashSet<string> s_ButtonsNow = new HashSet<string>();
        internal static readonly HashSet<string> s_ButtonsLast = new HashSet<string>();
        internal static float s_Scroll, s_ScrollNow;
        internal static Vector3 s_MouseLast, s_MouseNow;
        internal static string s_Typed = string.Empty;

        public static Vector3 mousePosition { get; internal set; }
        /// <summary>
        /// Always false, unlike Unity, which reports whether the device supports touch.
        /// </summary>
        public static bool touchSupported { get { return false; } }
        public static int touchCount { get { return 0; } }
        public static string inputString { get; internal set; } = string.Empty;
        public static bool anyKey { get { return s_Now.Count > 0 || s_ButtonsNow.Count > 0; } }
        public static bool anyKeyDown { get { foreach (KeyCode k in s_Now) if (!s_Last.Contains(k)) return true; return false; } }
        public static Touch GetTouch(int index) { throw new System.ArgumentException("Index out of bounds."); }

        public static bool GetKey(KeyCode key) { return s_Now.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return s_Now.Contains(key) && !s_Last.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return !s_Now.Contains(key) && s_Last.Contains(key); }
        /// <summary>
        /// An unmatched name gives KeyCode.None and so false, unlike Unity, which throws for an
        /// unknown key name.
        /// </summary>
        public static bool GetKey(string name) { return GetKey(KeyFromName(name)); }
        public static bool GetKeyDown(string name) { return GetKeyDown(KeyFromName(name)); }
        public static bool GetKeyUp(string name) { return GetKeyUp(KeyFromName(name)); }

        /// <summary>
        /// A button that is not set up gives false, unlike Unity, which throws.
        /// </summary>
        public static bool GetButton(string name) { return s_ButtonsNow.Contains(name); }
        public static bool GetButtonDown(string name) { return s_ButtonsNow.Contains(name) && !s_ButtonsLast.Contains(name); }
        public static bool GetButtonUp(string name) { return !s_ButtonsNow.Contains(name) && s_ButtonsLast.Contains(name); }

        public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }

        /// <summary>
        /// Returns the raw value, unlike Unity, which smooths keyboard axes over several frames.
        /// </summary>
        public static float GetAxis(string axisName) { return GetAxisRaw(axisName); }

        public static float GetAxisRaw(string axisName)
        {
            // The mouse axes: the pointer's move since the last frame at the default sensitivity of 0.1, and the wheel.
            if (axisName == "Mouse X") return (s_MouseNow.x - s_MouseLast.x) * 0.1f;
            if (axisName == "Mouse Y") return (s_MouseNow.y - s_MouseLast.y) * 0.1f;
            if (axisName == "Mouse ScrollWheel") return s_ScrollNow;
            if (axisName.EndsWith("Horizontal")) return (GetKey(KeyCode.RightArrow) ? 1f : 0f) - (GetKey(KeyCode.LeftArrow) ? 1f : 0f);
            if (axisName.EndsWith("Vertical")) return (GetKey(KeyCode.UpArrow) ? 1f : 0f) - (GetKey(KeyCode.DownArrow) ? 1f : 0f);
            // Any other axis gives 0, unlike Unity, which throws for an axis not set up in the
            // Input Manager.
            return 0f;
        }

        public static void ResetInputAxes() { s_Held.Clear(); s_Buttons.Clear(); }

        static KeyCode KeyFromName(string name)
        {
            KeyCode k;
            return System.Enum.TryParse(name.Replace(" ", ""), true, out k) ? k : KeyCode.None;
        }

        /// <summary>Start of a frame: this frame's states from the held set, last frame's kept for Down/Up.</summary>
        internal static void BeginFrame()
        {
            s_Last.Clear(); s_Last.UnionWith(s_Now);
            s_Now.Clear(); s_Now.UnionWith(s_Held);
            s_ButtonsLast.Clear(); s_ButtonsLast.UnionWith(s_ButtonsNow);
            s_ButtonsNow.Clear(); s_ButtonsNow.UnionWith(s_Buttons);
            s_ScrollNow = s_Scroll; s_Scroll = 0f;
            s_MouseLast = s_MouseNow; s_MouseNow = mousePosition;
            inputString = s_Typed; s_Typed = string.Empty;
        }

        internal static void Reset()
        {
            s_Held.Clear(); s_Now.Clear(); s_Last.Clear();
            s_Buttons.Clear(); s_ButtonsNow.Clear(); s_ButtonsLast.Clear();
            mousePosition = Vector3.zero;
            inputString = string.Empty;
            s_Scroll = s_ScrollNow = 0f;
            s_MouseLast = s_MouseNow = Vector3.zero;
            s_Typed = string.Empty;
        }
    }
}
