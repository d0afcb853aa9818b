// Stand-in for Unity's Input: touches, mouse and keys fed by the host (screen pixels, origin bottom-left).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static readonly List<Touch> s_touches = new List<Touch>();
        static readonly HashSet<KeyCode> s_held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_down = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_up = new HashSet<KeyCode>();
        static Vector3 s_mousePosition;
        static readonly Gyroscope s_gyro = new Gyroscope();

        public static int touchCount { get { return s_touches.Count; } }
        public static Touch[] touches { get { return s_touches.ToArray(); } }
        public static Touch GetTouch(int index)
        {
            if (index < 0 || index >= s_touches.Count) throw new ArgumentException("Index out of bounds.");
            return s_touches[index];
        }
        public static bool touchSupported { get { return true; } }
        public static bool multiTouchEnabled { get; set; } = true;
        public static bool simulateMouseWithTouches { get; set; } = true;
        public static bool mousePresent { get { return true; } }
        public static Vector3 mousePosition { get { return s_mousePosition; } }
        public static Vector2 mouseScrollDelta { get; internal set; }
        public static Vector3 acceleration { get; internal set; } = Vector3.zero;
        public static int accelerationEventCount { get { return 0; } }
        public static Gyroscope gyro { get { return s_gyro; } }
        public static Compass compass { get; } = new Compass();
        public static DeviceOrientation deviceOrientation { get; internal set; } = DeviceOrientation.LandscapeLeft;
        public static bool backButtonLeavesApp { get; set; }
        public static bool compensateSensors { get; set; } = true;
        public static string inputString { get; internal set; } = "";
        public static IMECompositionMode imeCompositionMode { get; set; }
        public static string compositionString { get { return ""; } }

        public static bool anyKey { get { return s_held.Count > 0; } }
        public static bool anyKeyDown { get { return s_down.Count > 0; } }

        public static bool GetKey(KeyCode key) { return s_held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return s_down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return s_up.Contains(key); }
        public static bool GetKey(string name) { return GetKey(KeyFromName(name)); }
        public static bool GetKeyDown(string name) { return GetKeyDown(KeyFromName(name)); }
        public static bool GetKeyUp(string name) { return GetKeyUp(KeyFromName(name)); }

        public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }

        public static bool GetButton(string buttonName) { return GetKey(ButtonKey(buttonName)); }
        public static bool GetButtonDown(string buttonName) { return GetKeyDown(ButtonKey(buttonName)); }
        public static bool GetButtonUp(string buttonName) { return GetKeyUp(ButtonKey(buttonName)); }

        public static float GetAxis(string axisName) { return GetAxisRaw(axisName); }
        public static float GetAxisRaw(string axisName)
        {
            switch (axisName)
            {
                case "Horizontal":
                    return (GetKey(KeyCode.RightArrow) || GetKey(KeyCode.D) ? 1f : 0f) - (GetKey(KeyCode.LeftArrow) || GetKey(KeyCode.A) ? 1f : 0f);
                case "Vertical":
                    return (GetKey(KeyCode.UpArrow) || GetKey(KeyCode.W) ? 1f : 0f) - (GetKey(KeyCode.DownArrow) || GetKey(KeyCode.S) ? 1f : 0f);
                case "Mouse ScrollWheel":
                    return mouseScrollDelta.y;
                default:
                    return 0f;
            }
        }

        public static void ResetInputAxes()
        {
            s_held.Clear(); s_down.Clear(); s_up.Clear();
        }

        static KeyCode ButtonKey(string name)
        {
            switch (name)
            {
                case "Fire1": return KeyCode.Mouse0;
                case "Fire2": return KeyCode.Mouse1;
                case "Fire3": return KeyCode.Mouse2;
                case "Jump": return KeyCode.Space;
                case "Submit": return KeyCode.Return;
                case "Cancel": return KeyCode.Escape;
                default: return KeyCode.None;
            }
        }

        static KeyCode KeyFromName(string name)
        {
            if (string.IsNullOrEmpty(name)) return KeyCode.None;
            switch (name)
            {
                case "escape": return KeyCode.Escape;
                case "space": return KeyCode.Space;
                case "return": case "enter": return KeyCode.Return;
                case "left shift": return KeyCode.LeftShift;
                case "right shift": return KeyCode.RightShift;
                case "up": return KeyCode.UpArrow;
                case "down": return KeyCode.DownArrow;
                case "left": return KeyCode.LeftArrow;
                case "right": return KeyCode.RightArrow;
                case "backspace": return KeyCode.Backspace;
                case "tab": return KeyCode.Tab;
            }
            KeyCode k;
            if (name.Length == 1 && char.IsDigit(name[0])) return KeyCode.Alpha0 + (name[0] - '0');
            if (Enum.TryParse(name, true, out k)) return k;
            return KeyCode.None;
        }

        // ---- host side ----

        /// <summary>Host: a finger event at a screen pixel. Also drives mouse button 0 and mousePosition.</summary>
        internal static void HostTouch(int fingerId, Vector2 pos, TouchPhase phase)
        {
            int index = s_touches.FindIndex(t => t.fingerId == fingerId);
            Touch touch;
            if (index < 0)
            {
                touch = new Touch();
                touch.fingerId = fingerId;
                touch.position = pos;
                touch.rawPosition = pos;
                touch.tapCount = 1;
                touch.pressure = 1f;
                touch.maximumPossiblePressure = 1f;
                touch.type = TouchType.Direct;
            }
            else
            {
                touch = s_touches[index];
            }
            touch.deltaPosition = phase == TouchPhase.Began ? Vector2.zero : pos - touch.position;
            touch.deltaTime = Time.deltaTime;
            touch.position = pos;
            touch.phase = phase;
            if (index < 0) s_touches.Add(touch);
            else s_touches[index] = touch;

            if (fingerId == 0 || s_touches.Count == 1)
            {
                s_mousePosition = new Vector3(pos.x, pos.y, 0f);
                if (phase == TouchPhase.Began) HostKey(KeyCode.Mouse0, true);
                else if (phase == TouchPhase.Ended || phase == TouchPhase.Canceled) HostKey(KeyCode.Mouse0, false);
            }
        }

        /// <summary>Host: text typed this frame (read by the game as Input.inputString; cleared by EndFrame).</summary>
        internal static void HostText(string text) { inputString += text ?? ""; }

        /// <summary>Host: the mouse pointer moved (without a touch).</summary>
        internal static void HostMouse(Vector2 pos) { s_mousePosition = new Vector3(pos.x, pos.y, 0f); }

        /// <summary>Host: a key (or mouse button KeyCode.Mouse0..6) went down or up.</summary>
        internal static void HostKey(KeyCode k, bool down)
        {
            if (down)
            {
                if (s_held.Add(k)) s_down.Add(k);
            }
            else
            {
                if (s_held.Remove(k)) s_up.Add(k);
            }
        }

        /// <summary>Host: the frame is over. Clears Down/Up flags, drops ended touches, others become stationary.</summary>
        internal static void EndFrame()
        {
            s_down.Clear();
            s_up.Clear();
            mouseScrollDelta = Vector2.zero;
            inputString = "";
            s_touches.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
            for (int i = 0; i < s_touches.Count; i++)
            {
                Touch t = s_touches[i];
                t.phase = TouchPhase.Stationary;
                t.deltaPosition = Vector2.zero;
                s_touches[i] = t;
            }
        }

        /// <summary>Host/tests: forget every touch and key.</summary>
        internal static void HostReset()
        {
            s_touches.Clear();
            ResetInputAxes();
            s_mousePosition = Vector3.zero;
        }
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 rawPosition { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
        public float pressure { get; set; }
        public float maximumPossiblePressure { get; set; }
        public TouchType type { get; set; }
        public float altitudeAngle { get; set; }
        public float azimuthAngle { get; set; }
        public float radius { get; set; }
        public float radiusVariance { get; set; }
    }

    public class Gyroscope
    {
        public bool enabled { get; set; }
        public Quaternion attitude { get; internal set; } = Quaternion.identity;
        public Vector3 rotationRate { get; internal set; }
        public Vector3 rotationRateUnbiased { get; internal set; }
        public Vector3 gravity { get; internal set; } = new Vector3(0f, 0f, -1f);
        public Vector3 userAcceleration { get; internal set; }
        public float updateInterval { get; set; } = 1f / 60f;
    }

    public class Compass
    {
        public bool enabled { get; set; }
        public float magneticHeading { get { return 0f; } }
        public float trueHeading { get { return 0f; } }
        public float headingAccuracy { get { return 0f; } }
        public Vector3 rawVector { get { return Vector3.zero; } }
        public double timestamp { get { return 0d; } }
    }
}
