// Stand-in for Unity's smaller namespaces the code imports: SceneManagement, Events, EventSystems, Networking, Scripting, Serialization, Assertions, iOS.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        internal string m_Name;
        public string name { get { return m_Name; } }
        public string path { get { return "Assets/Scenes/" + m_Name + ".unity"; } }
    }

    /// <summary>One scene. LoadScene destroys every object not kept with DontDestroyOnLoad and tells the host, which builds the scene again.</summary>
    public static class SceneManager
    {
        static Scene s_Active = new Scene { m_Name = "Main" };

        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;
        public static event Action<Scene, Scene> activeSceneChanged;

        /// <summary>Host: called after a LoadScene has cleared the old scene, to build the new one (the Player recreates its MainLoop object).</summary>
        internal static Action<Scene> HostBuildScene;

        public static Scene GetActiveScene() { return s_Active; }

        public static void LoadScene(int sceneBuildIndex) { Load(new Scene { m_Name = s_Active.m_Name }, LoadSceneMode.Single); }
        public static void LoadScene(string sceneName) { Load(new Scene { m_Name = sceneName }, LoadSceneMode.Single); }
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) { Load(new Scene { m_Name = s_Active.m_Name }, mode); }
        public static void LoadScene(string sceneName, LoadSceneMode mode) { Load(new Scene { m_Name = sceneName }, mode); }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { LoadScene(sceneBuildIndex); return new AsyncOperation(); }
        public static AsyncOperation LoadSceneAsync(string sceneName) { LoadScene(sceneName); return new AsyncOperation(); }

        static void Load(Scene scene, LoadSceneMode mode)
        {
            Scene old = s_Active;
            if (mode == LoadSceneMode.Single)
            {
                foreach (GameObject go in GameObject.s_All.ToArray())
                    if (go.transform.parent == null && !go.m_DontDestroyOnLoad) Object.Destroy(go);
                if (sceneUnloaded != null) sceneUnloaded(old);
            }
            s_Active = scene;
            Time.ResetLevelTime();
            if (HostBuildScene != null) HostBuildScene(scene);
            if (sceneLoaded != null) sceneLoaded(scene, mode);
            if (activeSceneChanged != null) activeSceneChanged(old, scene);
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public class UnityEvent
    {
        readonly List<UnityAction> m_Calls = new List<UnityAction>();
        public void AddListener(UnityAction call) { m_Calls.Add(call); }
        public void RemoveListener(UnityAction call) { m_Calls.Remove(call); }
        public void RemoveAllListeners() { m_Calls.Clear(); }
        public void Invoke() { foreach (UnityAction a in m_Calls.ToArray()) a(); }
    }
    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> m_Calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) { m_Calls.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { m_Calls.Remove(call); }
        public void RemoveAllListeners() { m_Calls.Clear(); }
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in m_Calls.ToArray()) a(arg0); }
    }
}

namespace UnityEngine.EventSystems
{
    /// <summary>Unity UI's event system; the game has its own UI, so this only answers "no pointer over UI".</summary>
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; set; }
        public bool IsPointerOverGameObject() { return false; }
        public bool IsPointerOverGameObject(int pointerId) { return false; }
    }
}

namespace UnityEngine.Networking
{
    /// <summary>Web requests: nothing leaves this machine, so every request ends at once with a connection error.</summary>
    public class UnityWebRequest : IDisposable
    {
        public const string kHttpVerbGET = "GET";
        public const string kHttpVerbPOST = "POST";
        public string url { get; set; }
        public string method { get; set; } = kHttpVerbGET;
        public string error { get; private set; }
        public bool isDone { get; private set; }
        public int timeout { get; set; }
        public DownloadHandler downloadHandler { get; set; } = new DownloadHandler();

        public UnityWebRequest() { }
        public UnityWebRequest(string url) { this.url = url; }
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri, kHttpVerbGET); }
        public static UnityWebRequest Post(string uri, string postData) { return new UnityWebRequest(uri, kHttpVerbPOST); }
        public static UnityWebRequest Post(string uri, Dictionary<string, string> formFields) { return new UnityWebRequest(uri, kHttpVerbPOST); }
        public static string EscapeURL(string s) { return WWW.EscapeURL(s); }

        public AsyncOperation SendWebRequest()
        {
            string localPath;
            if (WWW.TryLocalFile(url, out localPath) && System.IO.File.Exists(localPath))
                downloadHandler.m_Data = System.IO.File.ReadAllBytes(localPath);
            else
                error = "Cannot connect to destination host";
            isDone = true;
            return new AsyncOperation();
        }
        public AsyncOperation Send() { return SendWebRequest(); }
        public void Dispose() { }
    }

    public class DownloadHandler
    {
        internal byte[] m_Data = new byte[0];
        public byte[] data { get { return m_Data; } }
        public string text { get { return System.Text.Encoding.UTF8.GetString(m_Data); } }
        public bool isDone { get { return true; } }
    }
}

namespace UnityEngine.Scripting
{
    [AttributeUsage(AttributeTargets.All)] public sealed class PreserveAttribute : Attribute { }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class FormerlySerializedAsAttribute : Attribute
    {
        public FormerlySerializedAsAttribute(string oldName) { this.oldName = oldName; }
        public string oldName { get; }
    }
}

namespace UnityEngine.Assertions
{
    public class AssertionException : Exception
    {
        public AssertionException(string message, string userMessage) : base(userMessage != null ? message + "\n" + userMessage : message) { }
    }

    /// <summary>Unity's assertions: a failed one throws AssertionException, as with raiseExceptions.</summary>
    public static class Assert
    {
        public static bool raiseExceptions = true;
        static void Fail(string message, string userMessage)
        {
            if (raiseExceptions) throw new AssertionException(message, userMessage);
            Debug.LogAssertion(message + (userMessage != null ? "\n" + userMessage : ""));
        }
        public static void IsTrue(bool condition) { if (!condition) Fail("Value was False", null); }
        public static void IsTrue(bool condition, string message) { if (!condition) Fail("Value was False", message); }
        public static void IsFalse(bool condition) { if (condition) Fail("Value was True", null); }
        public static void IsFalse(bool condition, string message) { if (condition) Fail("Value was True", message); }
        public static void IsNull(object value) { if (!IsNullish(value)) Fail("Value was not Null", null); }
        public static void IsNull(object value, string message) { if (!IsNullish(value)) Fail("Value was not Null", message); }
        public static void IsNotNull(object value) { if (IsNullish(value)) Fail("Value was Null", null); }
        public static void IsNotNull(object value, string message) { if (IsNullish(value)) Fail("Value was Null", message); }
        public static void AreEqual<T>(T expected, T actual) { AreEqual(expected, actual, null); }
        public static void AreEqual<T>(T expected, T actual, string message)
        {
            if (!EqualityComparer<T>.Default.Equals(expected, actual)) Fail("Values are not equal.\nExpected: " + expected + " == " + actual, message);
        }
        public static void AreNotEqual<T>(T expected, T actual) { AreNotEqual(expected, actual, null); }
        public static void AreNotEqual<T>(T expected, T actual, string message)
        {
            if (EqualityComparer<T>.Default.Equals(expected, actual)) Fail("Values are equal.\nExpected: " + expected + " != " + actual, message);
        }
        static bool IsNullish(object value)
        {
            Object uo = value as Object;
            return value == null || (!ReferenceEquals(uo, null) && uo == null);
        }
    }
}

namespace UnityEngine.iOS
{
    public enum DeviceGeneration { Unknown = 0 }
}

namespace UnityEngine.Experimental.Rendering
{
    public enum GraphicsFormat { None = 0, R8G8B8A8_SRGB = 8, R8G8B8A8_UNorm = 4 }
}

namespace UnityEngineInternal
{
    public static class GIDebugVisualisation
    {
    }
}
