// Stand-in for Unity's Application: data folders on this machine, platform facts, OpenURL (logged only), Quit and log events.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public delegate void LowMemoryCallback();

        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;
        public static event LowMemoryCallback lowMemory;
        public static event Action quitting;
        public static event Action<bool> focusChanged;

        /// <summary>Host: set once Quit() was called; the Player stops its loop.</summary>
        internal static bool QuitRequested { get; private set; }
        /// <summary>Host: every URL the game asked to open (nothing is opened).</summary>
        internal static readonly System.Collections.Generic.List<string> OpenedUrls = new System.Collections.Generic.List<string>();

        public static string persistentDataPath
        {
            get
            {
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
        public static string dataPath { get { return Path.GetDirectoryName(Resources.ResourcesFolder() ?? AppContext.BaseDirectory) ?? AppContext.BaseDirectory; } }
        public static string streamingAssetsPath { get { return Path.Combine(dataPath, "StreamingAssets"); } }
        public static string consoleLogPath { get { return ""; } }

        public static RuntimePlatform platform { get; internal set; } = RuntimePlatform.LinuxPlayer;
        public static bool isEditor { get { return false; } }
        public static bool isMobilePlatform { get { return platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer; } }
        public static bool isConsolePlatform { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static bool isFocused { get; internal set; } = true;
        public static bool isBatchMode { get { return true; } }
        public static bool genuine { get { return true; } }
        public static bool genuineCheckAvailable { get { return false; } }
        public static bool runInBackground { get; set; }
        public static int targetFrameRate { get; set; } = -1;
        public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.Normal;
        public static SystemLanguage systemLanguage { get; internal set; } = SystemLanguage.English;
        public static NetworkReachability internetReachability { get; internal set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static ApplicationInstallMode installMode { get { return ApplicationInstallMode.DeveloperBuild; } }
        public static ApplicationSandboxType sandboxType { get { return ApplicationSandboxType.NotSandboxed; } }

        public static string version { get { return Env("UNITY_APP_VERSION", "1.0.0"); } }
        public static string identifier { get { return Env("UNITY_APP_IDENTIFIER", "com.example.dragracing"); } }
        [Obsolete("bundleIdentifier is deprecated. Please use identifier instead.")]
        public static string bundleIdentifier { get { return identifier; } }
        public static string productName { get { return "DragRacingGame"; } }
        public static string companyName { get { return "DragRacingGame"; } }
        public static string unityVersion { get { return "2018.4.0f1"; } }
        public static string buildGUID { get { return ""; } }
        public static string cloudProjectId { get { return ""; } }
        public static string installerName { get { return ""; } }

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
        public static void Quit(int exitCode)
        {
            if (QuitRequested) return;
            QuitRequested = true;
            if (quitting != null) quitting();
        }
        /// <summary>Host/tests: forget a previous Quit.</summary>
        internal static void HostResetQuit() { QuitRequested = false; }
        internal static void HostFocus(bool focus)
        {
            isFocused = focus;
            if (focusChanged != null) focusChanged(focus);
        }
        internal static void HostLowMemory() { if (lowMemory != null) lowMemory(); }

        public static bool CanStreamedLevelBeLoaded(int levelIndex) { return levelIndex == 0; }
        public static bool CanStreamedLevelBeLoaded(string levelName) { return true; }
        [Obsolete("Use SceneManager.LoadScene")]
        public static void LoadLevel(int index) { SceneManagement.SceneManager.LoadScene(index); }
        [Obsolete("Use SceneManager.LoadScene")]
        public static void LoadLevel(string name) { SceneManagement.SceneManager.LoadScene(name); }
        public static AsyncOperation RequestUserAuthorization(UserAuthorization mode) { return new AsyncOperation(); }
        public static bool HasUserAuthorization(UserAuthorization mode) { return false; }
        public static bool HasProLicense() { return true; }
        public static void SetStackTraceLogType(LogType logType, StackTraceLogType stackTraceType) { }
        public static StackTraceLogType GetStackTraceLogType(LogType logType) { return StackTraceLogType.ScriptOnly; }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            if (logMessageReceived != null) logMessageReceived(condition, stackTrace, type);
            if (logMessageReceivedThreaded != null) logMessageReceivedThreaded(condition, stackTrace, type);
        }
    }
}
