// Stand-in for Unity's smaller namespaces the code imports: SceneManagement, Events, EventSystems, Networking, Scripting, Serialization, Assertions, iOS.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        internal string m_Name;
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

        public static void LoadScene(int sceneBuildIndex) { Load(new Scene { m_Name = s_Active.m_Name }, LoadSceneMode.Single); }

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
            if (HostBuildScene != null) HostBuildScene(scene);
            if (sceneLoaded != null) sceneLoaded(scene, mode);
            if (activeSceneChanged != null) activeSceneChanged(old, scene);
        }
    }
}

namespace UnityEngine.Events
{
    // Kept so that `using UnityEngine.Events;` (PremiumTK) still finds this namespace; nothing calls it.
    public delegate void UnityAction();
}

namespace UnityEngine.EventSystems
{
    // Kept so that `using UnityEngine.EventSystems;` (Metrics, TopBar_Legacy) still finds this namespace; the game has its own UI.
    public class EventSystem : MonoBehaviour
    {
    }
}

namespace UnityEngine.Networking
{
    // Kept so that `using UnityEngine.Networking;` (PremiumTK, RouletteDataManager) still finds this namespace; nothing makes web requests.
    public class UnityWebRequest
    {
    }
}

namespace UnityEngine.Scripting
{
    [AttributeUsage(AttributeTargets.All)] public sealed class PreserveAttribute : Attribute { }
}

namespace UnityEngine.Serialization
{
    // Kept so that `using UnityEngine.Serialization;` (CarPrice) still finds this namespace; no field carries it.
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class FormerlySerializedAsAttribute : Attribute
    {
    }
}

namespace UnityEngine.Assertions
{
    // Kept so that `using UnityEngine.Assertions;` (CarPrefab) still finds this namespace; nothing asserts.
    public static class Assert
    {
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
