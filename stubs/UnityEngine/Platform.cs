// Stand-in for Unity's device and platform APIs: SystemInfo, AndroidJava* (no Java here), TouchScreenKeyboard, Cursor, WebCamTexture.
using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public static class SystemInfo
    {
        static string s_Id;
        /// <summary>A stable id for this machine and user (hash of machine and user name).</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                if (s_Id == null)
                {
                    byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes(System.Environment.MachineName + "/" + System.Environment.UserName));
                    StringBuilder sb = new StringBuilder();
                    foreach (byte b in hash) sb.Append(b.ToString("x2"));
                    s_Id = sb.ToString();
                }
                return s_Id;
            }
        }
        public static string deviceModel { get { return "PC"; } }
        public static GraphicsDeviceType graphicsDeviceType { get { return GraphicsDeviceType.OpenGLCore; } }
        public static bool supportsAccelerometer { get { return false; } }
        public static bool supportsGyroscope { get { return false; } }
    }

    /// <summary>
    /// There is no Java VM here: calls do nothing and answer default values, and a Java object asked
    /// for is a plain object of this kind named after the member that gave it. No other app is
    /// installed: the package manager's launch intent is null unless a test named the package installed.
    /// </summary>
    public class AndroidJavaObject : IDisposable
    {
        static readonly System.Collections.Generic.HashSet<string> installedPackages = new System.Collections.Generic.HashSet<string>();
        public string className { get; private set; }
        public AndroidJavaObject(string className, params object[] args) { this.className = className; }
        public void Call(string methodName, params object[] args) { }
        public ReturnType Call<ReturnType>(string methodName, params object[] args)
        {
            if (methodName == "getLaunchIntentForPackage" && !installedPackages.Contains(args[0] as string))
                return default(ReturnType);
            return Answer<ReturnType>(methodName);
        }
        /// <summary>Test-only: the device has that app installed.</summary>
        internal static void HostInstallPackage(string packageName) { installedPackages.Add(packageName); }
        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) { return Answer<ReturnType>(methodName); }
        public FieldType GetStatic<FieldType>(string fieldName) { return Answer<FieldType>(fieldName); }
        static T Answer<T>(string memberName)
        {
            if (typeof(T) == typeof(AndroidJavaObject))
                return (T)(object)new AndroidJavaObject(memberName);
            return default(T);
        }
        public void Dispose() { }
    }
    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
    public delegate void AndroidJavaRunnable();

    /// <summary>The on-screen keyboard: opens with the given text; the host (or a test) can type, finish or cancel it.</summary>
    public class TouchScreenKeyboard
    {
        internal static TouchScreenKeyboard s_Current;
        public string text { get; set; }
        public bool done { get; internal set; }
        public bool wasCanceled { get; internal set; }
        public bool active { get; set; } = true;
        public static bool visible { get { return s_Current != null && !s_Current.done && !s_Current.wasCanceled; } }
        /// <summary>While open, the keyboard covers the screen's lower 40%: touches there go to its keys, not the app.</summary>
        public static Rect area { get { return visible ? new Rect(0f, 0f, Screen.width, Screen.height * 0.4f) : new Rect(0f, 0f, 0f, 0f); } }

        /// <summary>The keys' rows from the top of the area down, ten keys a row across the screen's width; '&lt;' deletes, the last row is Done.</summary>
        internal static readonly string[] rows = { "qwertyuiop", "asdfghjkl", "zxcvbnm<", "Done" };

        /// <summary>The screen rectangle of a row of keys (row 0 the top one).</summary>
        internal static Rect RowRect(int row)
        {
            Rect all = area;
            float height = all.height / rows.Length;
            return new Rect(0f, all.yMax - (row + 1) * height, all.width, height);
        }

        /// <summary>Host: a tap at that screen point; true when the open keyboard took it (a key typed, deleted, or Done).</summary>
        internal static bool HostTap(Vector2 point)
        {
            if (!visible || !area.Contains(point))
                return false;
            for (int row = 0; row < rows.Length; row++)
            {
                Rect rect = RowRect(row);
                if (point.y < rect.yMin || point.y > rect.yMax)
                    continue;
                if (row == rows.Length - 1)
                {
                    HostFinish(s_Current.text, false);
                    return true;
                }
                int column = (int)(point.x / (rect.width / 10f));
                if (column < rows[row].Length)
                {
                    char key = rows[row][column];
                    string text = s_Current.text ?? "";
                    s_Current.text = key == '<' ? (text.Length > 0 ? text.Substring(0, text.Length - 1) : text) : text + key;
                }
                return true;
            }
            return true;
        }

        public static TouchScreenKeyboard Open(string text) { return Open(text, TouchScreenKeyboardType.Default); }
        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType) { return Open(text, keyboardType, true, false, false, false, ""); }
        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure, bool alert, string textPlaceholder)
        {
            s_Current = new TouchScreenKeyboard { text = text ?? "" };
            return s_Current;
        }

        /// <summary>Host/tests: the open keyboard's text is set and it is closed with Done (or Cancel).</summary>
        internal static void HostFinish(string text, bool canceled)
        {
            if (s_Current == null) return;
            if (!canceled) s_Current.text = text;
            s_Current.done = true;
            s_Current.wasCanceled = canceled;
            s_Current.active = false;
        }
    }

    public static class Cursor
    {
        public static Vector2 position { get { return Input.mousePosition; } }
    }

    public struct WebCamDevice
    {
        public string name { get; internal set; }
        public bool isFrontFacing { get; internal set; }
    }

    /// <summary>There is no camera on this machine: no devices, and Play shows a blank texture.</summary>
    public sealed class WebCamTexture : Texture
    {
        public static WebCamDevice[] devices { get { return new WebCamDevice[0]; } }
        public string deviceName { get; set; }
        public bool isPlaying { get; private set; }
        public float requestedFPS { get; set; }
        public int requestedWidth { get; set; }
        public int requestedHeight { get; set; }

        public WebCamTexture(string deviceName, int requestedWidth, int requestedHeight, int requestedFPS)
        {
            this.deviceName = deviceName; this.requestedWidth = requestedWidth; this.requestedHeight = requestedHeight; this.requestedFPS = requestedFPS;
            m_Width = 16; m_Height = 16;
        }
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }
}
