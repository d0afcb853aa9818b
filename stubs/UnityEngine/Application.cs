// Stand-in for Unity's Application: data folders on this machine, platform facts, OpenURL (logged only) and Quit.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        /// <summary>Host: set once Quit() was called; the Player stops its loop.</summary>
        internal static bool QuitRequested { get; private set; }
        /// <summary>Host: every URL the game asked to open (nothing is opened).</summary>
        internal static readonly System.Collections.Generic.List<string> OpenedUrls = new System.Collections.Generic.List<string>();

        public static string persistentDataPath
        {
            get
            {
                // Unity fixes this path per platform from company and product name; here the
                // UNITY_PERSISTENT_DATA_PATH environment variable can override it.
                string env = System.Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                string path = !string.IsNullOrEmpty(env)
                    ? env
                    : Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData, System.Environment.SpecialFolderOption.Create), "DragRacingGame");
                Directory.CreateDirectory(path);
                return path;
            }
        }
        public static string temporaryCachePath
        {
            get
            {
                string path = Path.Combine(persistentDataPath, "Cache");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static RuntimePlatform platform { get; internal set; } = RuntimePlatform.LinuxPlayer;

        public static string version { get { return Env("UNITY_APP_VERSION", "1.0.0"); } }
        public static string identifier { get { return Env("UNITY_APP_IDENTIFIER", "com.example.dragracing"); } }

        static string Env(string name, string fallback)
        {
            string v = System.Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(v) ? fallback : v;
        }

        public static void OpenURL(string url)
        {
            OpenedUrls.Add(url);
            Debug.Log("Application.OpenURL: " + url + " (not opened: no browser in this host)");
        }

        public static void Quit() { Quit(0); }
        /// <summary>
        /// Unity's player exits with exitCode; here the code is ignored and the process keeps
        /// running, with only QuitRequested set.
        /// </summary>
        public static void Quit(int exitCode)
        {
            if (QuitRequested) return;
            QuitRequested = true;
        }
    }
}
