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
        public static Touch GetTouch(int index)
        {
            if (index < 0 || index >= s_touches.Count) throw new ArgumentException("Index out of bounds.");
            return s_touches[index];
        }
        public static Vector3 mousePosition { get { return s_mousePosition; } }
        public static Vector3 acceleration { get; internal set; } = Vector3.zero;
        public static Gyroscope gyro { get { return s_gyro; } }
        public static string inputString { get; internal set; } = "";

        public static bool GetKey(KeyCode key) { return s_held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return s_down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return s_up.Contains(key); }

        public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }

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
            }
            else
            {
                touch = s_touches[index];
            }
            touch.deltaPosition = phase == TouchPhase.Began ? Vector2.zero : pos - touch.position;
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
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public class Gyroscope
    {
        /// <summary>
        /// Only stores the flag; in Unity, setting it also switches the device gyroscope on or off.
        /// </summary>
        public bool enabled { get; set; }
    }
}
