/*
 * Keeps one current game environment and a stack of suspended ones. Every switch between them runs
 * through two queues of deferred routines, which UpdateCicle drains before and after the current
 * environment's Update. Push suspends the current environment onto the stack, Replace removes it,
 * and Pop removes it and resumes the stacked one unless a transition handler cancels that. Each
 * environment owns its gui, camera, camera controller, routine chain, escape handlers and an
 * instantiated scene. On activation it writes that scene's lighting and fog into Unity's global
 * settings, and SceneParams carries those baked values on the scene prefab.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

using LanteTra.Develop;
using DB.Events;
using LanteTra.UI;

namespace LanteTra
{
    public class Environment
    {
        /// <summary>
        /// Lighting, skybox and fog values copied from a scene's SceneParams. ApplaySceneSettining
        /// writes them into Unity's global LightmapSettings and RenderSettings, so each environment
        /// brings back its own look whenever it activates.
        /// </summary>
        protected struct SceneSettining
        {
            public LightmapsMode     lmMode;
            public LightmapData[]    lmData;
            public Color             ambientColor;
            public Material          skyBox;
            public LightProbes       lightProbes;

            public Color        fogColor;
            public FogMode      fog;
            public float        fogDensity;
            public float        fogStartDistance;
            public float        fogEndDistance;
        }

        /// <summary>
        /// _current is the environment UpdateCicle updates each frame. envStack holds environments
        /// suspended by PushEnvironment, the most recent on top, for PopEnvironment to resume.
        /// </summary>
        static Environment _current;
        static Stack<Environment> envStack = new Stack<Environment>(10);

        struct EnvironmentRoutine
        {
            public System.Action routine;
            public string name;
            public EnvironmentRoutine(System.Action routine, string name)
            {
                this.routine = routine;
                this.name = name;
            }
        }

        /// <summary>
        /// Each queued routine runs once, in order, from UpdateCicle: the before queue ahead of the
        /// current environment's Update, the after queue behind it. Environment switches go through
        /// these queues, so a switch requested from inside an Update is applied outside that
        /// Update.
        /// </summary>
        static Queue<EnvironmentRoutine> executeAfterUpdate = new Queue<EnvironmentRoutine>(20);
        static Queue<EnvironmentRoutine> executeBeforeUpdate = new Queue<EnvironmentRoutine>(20);

        public UI.GUI gui;
        /// <summary>
        /// Created on first use by the cameraController setter and handed to every controller set
        /// after that.
        /// </summary>
        protected MainGameCamera camera3d;

        /// <summary>
        /// Created empty in the constructor. Update walks the chain that follows it, so the root
        /// itself is never updated.
        /// </summary>
        Routine routineRoot;

        #region Init
        protected CameraController _cameraController;
        protected SceneSettining sceneSettining;

        public Environment()
        {
            timeScale = 1f;
            routineRoot = new Routine(null, 0f);
            escapeActions = new Stack<Func<bool>>();
        }
        #endregion

        public static Environment current
        {
            get { return _current; }
        }

        /// <summary>
        /// The environment states under the names an older version of the events used.
        /// </summary>
        public static class State
        {
            public const Environment_State Active = Environment_State.activation;
            public const Environment_State buildModeOn = Environment_State.buildModeOn;
        }

        /// <summary>
        /// Queued before update, so the swap happens at the start of a later UpdateCicle. The new
        /// environment is then updated twice in that cycle: once here and once by UpdateCicle right
        /// after the queue drains. The old environment is removed for good rather than stacked, and
        /// envStack is left as it is.
        /// </summary>
        public static void ReplaceEnvironment(Environment env)
        {
            ExecuteBeforeUpdate(() =>
            {
                if (_current != null)
                {
                    _current.Deactivation();
                    Manager.Environment_StateChanged(_current, Environment_State.deactivation);
                    _current.Remove();
                }
                // Unused assets are unloaded after the old environment is removed and before the
                // new one activates.
                Resources.UnloadUnusedAssets();
                _current = env;
                _current.Activation();
                Manager.Environment_StateChanged(_current, Environment_State.activation);
                _current.Update();
            }, "Replace Env ");
        }

        /// <summary>
        /// Queued after update, so the switch lands behind the current environment's Update for
        /// that cycle. The old environment goes onto envStack deactivated but not removed, which is
        /// what lets PopEnvironment resume it later.
        /// </summary>
        public static void PushEnvironment(Environment env)
        {
            ExecuteAfterUpdate(() =>
            {
                // traceString holds the last step reached, so the error report says where the
                // switch failed. By then the old environment may already be on the stack.
                string traceString = string.Empty;
                try
                {
                    if (_current != null)
                    {
                        envStack.Push(_current);
                        traceString = "Deactivation past";
                        _current.Deactivation();
                        traceString = "Past state changed";
                        Manager.Environment_StateChanged(_current, Environment_State.deactivation);
                    }

                    Resources.UnloadUnusedAssets();
                    _current = env;
                    traceString = "Activation Current";
                    _current.Activation();
                    traceString = "Current state changed";
                    Manager.Environment_StateChanged(_current, Environment_State.activation);
                    traceString = "Current update";
                    _current.Update();
                }
                catch (System.Exception e)
                {
                    DevTools.Report("Unhandled Push environment exception", "Trace: " + traceString + "\n" + e.Message + "\nStack:" + e.StackTrace, ReportLevel.error);
                }

            }, "Push Env " + env.ToString());
        }

        /// <summary>
        /// Removes the current environment for good. If the stack is not empty, its top is offered
        /// to Manager.Environment_Transition, and an uncanceled transition resumes it. With an
        /// empty stack, _current is left null.
        /// </summary>
        public static void PopEnvironment()
        {
            ExecuteAfterUpdate(() =>
            {
                try
                {
                    _current.Deactivation();
                    Manager.Environment_StateChanged(_current, Environment_State.deactivation);
                    _current.Remove();
                }
                catch (System.Exception)
                {
                    DevTools.Report("PopEnvironment exception. RemoveCurrent", "Stack is empty", ReportLevel.critical);
                }

                // previous keeps the removed environment so it can be passed to the transition
                // handler after _current has been cleared.
                Environment previous = _current;
                _current = null;
                Resources.UnloadUnusedAssets();
                if (envStack.Count > 0)
                {
                    Environment stackEnv = envStack.Peek();
                    Environment_Transition transition = Manager.Environment_Transition(previous, stackEnv);
                    if (!transition.canceled)
                    {
                        // Only now is the peeked environment taken off the stack, so a canceled
                        // transition still finds it there.
                        _current = envStack.Pop();
                        _current.Activation();
                        Manager.Environment_StateChanged(_current, Environment_State.activation);
                        _current.Update();
                    }
                    else
                    {
                        // On cancel, the handler can have the stacked target removed and can name
                        // a replacement; with no replacement, the next stacked environment is
                        // used. For example, with stack [A, B] (B on top), removeTarget true and
                        // no replacement, B is popped and removed and then A is popped and
                        // resumed.
                        if (transition.removeTarget)
                        {
                            Environment removeTarget = envStack.Pop();
                            removeTarget.Remove();
                        }
                        _current = transition.replaced;
                        if (_current == null)
                            if (envStack.Count > 0)
                            {
                                _current = envStack.Pop();
                            }
                            else
                            {
                                DevTools.Report("Replace environment error", "Stack is empty", ReportLevel.critical);
                                return;
                            }
                        _current.Activation();
                        Manager.Environment_StateChanged(_current, Environment_State.activation);
                        _current.Update();
                    }
                }
            }, "popEnv");
        }

        /// <summary>
        /// Pairs the action with a name, which is used only in the error report if the action
        /// throws.
        /// </summary>
        public static void ExecuteAfterUpdate(System.Action routine, string name)
        {
            EnvironmentRoutine er = new EnvironmentRoutine(routine, name);
            executeAfterUpdate.Enqueue(er);
        }

        public static void ExecuteBeforeUpdate(System.Action routine, string name)
        {
            EnvironmentRoutine er = new EnvironmentRoutine(routine, name);
            executeBeforeUpdate.Enqueue(er);
        }

        /// <summary>
        /// Each queue's count is taken before draining, so a routine enqueued by a running routine
        /// waits for a later pass instead of extending this one. For example, Escape called from
        /// Update queues EnvEscape in the before queue, and it runs at the start of the next cycle.
        /// A routine that throws is reported, and the loop goes on with the next.
        /// </summary>
        public static void UpdateCicle()
        {
            int count = executeBeforeUpdate.Count;
            while (count > 0)
            {
                // Preset so the report still has a name if the dequeue itself throws.
                EnvironmentRoutine er = new EnvironmentRoutine(null, "?? Undef Routine ??");
                try
                {
                    count--;
                    er = executeBeforeUpdate.Dequeue();
                    er.routine();
                }
                catch (Exception e)
                {
                    DevTools.Report(string.Format("Before update routine e:{0}->{1}", current.ToString(), er.name), e.Message + "\n" + e.StackTrace, ReportLevel.error);
                }
            }

            if (_current != null)
                _current.Update();

            count = executeAfterUpdate.Count;
            while (count > 0)
            {
                EnvironmentRoutine er = new EnvironmentRoutine(null, "?? Undef Routine ??");
                try
                {
                    count--;
                    er = executeAfterUpdate.Dequeue();
                    er.routine();
                }
                catch (Exception e)
                {
                    DevTools.Report(string.Format("Afterupdate routine e:{0}->{1}", current.ToString(), er.name), e.Message + "\n" + e.StackTrace, ReportLevel.error);
                }
            }
        }

        /// <summary>
        /// Tears down the current environment and every stacked one with Remove, without
        /// state-change notifications, and drops the pending after-update routines. A current
        /// environment must exist, because it is dereferenced first.
        /// </summary>
        public static void RemoveManager()
        {
            Debug.Log("RemoveAllEnvirinments");
            _current.Deactivation();
            _current.Remove();
            _current = null;

            while (envStack.Count != 0)
            {
                Environment env = envStack.Pop();
                env.Remove();
            }

            executeAfterUpdate.Clear();
        }

        public MainGameCamera GetCamera()
        {
            return camera3d;
        }

        /// <summary>
        /// Setting a controller creates the camera on first use, disables the previous controller
        /// and binds the new one to the same camera. The value must not be null, since it is
        /// dereferenced.
        /// </summary>
        public CameraController cameraController
        {
            get { return _cameraController; }
            set
            {
                if (camera3d == null)
                    camera3d = new MainGameCamera();

                if (_cameraController != null)
                    _cameraController.SetActive(false);
                _cameraController = value;
                value.camera = camera3d;
                value.SetActive(true);
            }
        }

        /// <summary>
        /// Raised by this environment itself with sceneRemove and remove. Activation and
        /// deactivation are announced through Manager instead.
        /// </summary>
        public event Action<Environment, Environment_State> eventProcessing;

        public bool activated
        {
            get;
            private set;
        }

        /// <summary>
        /// Reapplies this environment's stored lighting and fog before showing its scene, because
        /// another environment's activation writes the same global settings.
        /// </summary>
        public virtual void Activation()
        {
            activated = true;
            if (gui != null)
                gui.Activation();
            if (camera3d != null)
                camera3d.Activate();

            ApplaySceneSettining();
            if (_sceneGO != null)
                _sceneGO.SetActive(true);

        }

        public virtual void Deactivation()
        {
            activated = false;
            if (gui != null)
                gui.Deactivation();
            if (camera3d != null)
                camera3d.Deactivate();
            if (_sceneGO != null)
                _sceneGO.SetActive(false);
        }

        /// <summary>
        /// Only announces sceneReady through Manager; nothing on the environment changes here.
        /// </summary>
        public virtual void SceneReady()
        {
            Manager.Environment_StateChanged(this, Environment_State.sceneReady);
        }


        public bool removed
        {
            get { return _removed; }
        }

        /// <summary>
        /// Destroys the scene object and releases its bundle unless unloadAsset is false. With
        /// false, sceneBundle is kept, so a later call with true still releases it.
        /// </summary>
        public virtual void RemoveScene(bool unloadAsset = true)
        {
            Debug.Log("RemoveScene start");
            if (eventProcessing != null)
                eventProcessing(this, Environment_State.sceneRemove);

            if (_sceneGO != null)
            {
                GameObject.Destroy(_sceneGO);
                _sceneGO = null;
            }

            if (unloadAsset && sceneBundle != null)
            {
                BundleManager.UnloadBundle(sceneBundle);
                sceneBundle = null;
            }
            Debug.Log("RemoveScene finish");
        }

        protected bool _removed;
        /// <summary>
        /// Marked removed first, so Update throws and SetScene releases its bundle from here on.
        /// Subscribers are told before gui, camera and scene are removed.
        /// </summary>
        public virtual void Remove()
        {
            _removed = true;
            if (eventProcessing != null)
                eventProcessing(this, Environment_State.remove);

            if (gui != null)
                gui.Remove();

            if (camera3d != null)
                camera3d.Remove();
            RemoveScene();
        }

        [System.NonSerializedAttribute] public float timeScale;

        private BundleDescriptor sceneBundle;
        public event System.Action<int> escapeActionChanged;
        /// <summary>
        /// Escape handlers, newest on top. Escape runs only the top one. PushEscapeAction and
        /// PopEscapeAction report the new depth through escapeActionChanged, and popping an empty
        /// stack throws.
        /// </summary>
        protected Stack<System.Func<bool>> escapeActions;

        public void PushEscapeAction(System.Func<bool> escape)
        {
            escapeActions.Push(escape);
            if (escapeActionChanged != null)
                escapeActionChanged(escapeActions.Count);
        }

        public void PopEscapeAction()
        {
            escapeActions.Pop();
            if (escapeActionChanged != null)
                escapeActionChanged(escapeActions.Count);
        }

        public void AddRoutine(Routine routine)
        {
            routineRoot.Append(routine);
        }

        GameObject _sceneGO;
        public GameObject sceneGO
        {
            get { return _sceneGO; }
        }

        /// <summary>
        /// Instantiates the bundle's main asset as this environment's scene. Once removed, the bundle
        /// is released instead, as RemoveScene would have. Without SceneParams, sceneSettining keeps
        /// its earlier values.
        /// </summary>
        public void SetScene(BundleDescriptor bundle)
        {
            if (_removed)
            {
                BundleManager.UnloadBundle(bundle);
                return;
            }

            // A bundle whose main asset is not a GameObject is only reported: no scene is created
            // and sceneBundle keeps its earlier value.
            GameObject mainAsset = bundle.mainAsset as GameObject;
            if (mainAsset == null)
            {
                DevTools.Report("Scene main asset is null. " + bundle.name, "Environment: " + ToString(), ReportLevel.warning);
                return;
            }
            GameObject sceneGo = GameObject.Instantiate(mainAsset, Vector3.zero, Quaternion.identity) as GameObject;

            SceneParams sceneParams = sceneGo.GetComponent<SceneParams>();
            if (sceneParams != null)
            {
                sceneParams.Applay();
                sceneGo.name = sceneParams.name;
                sceneSettining.lightProbes = sceneParams.probes;
                sceneSettining.lmMode = sceneParams.lightmapMode;
                // Light textures are read for every index below lightmapsCount, and direction
                // textures only where lightmapDir has an entry. For example, a count of 3 with two
                // direction maps gives the third LightmapData a null direction.
                sceneSettining.lmData = new LightmapData[sceneParams.lightmapsCount];
                for (int i = 0; i < sceneParams.lightmapsCount; i++)
                {
                    sceneSettining.lmData[i] = new LightmapData();
                    sceneSettining.lmData[i].lightmapColor = sceneParams.lightmapLight[i];
                    sceneSettining.lmData[i].lightmapDir = (sceneParams.lightmapDir != null && i < sceneParams.lightmapDir.Length) ? sceneParams.lightmapDir[i] : null;
                }

                sceneSettining.ambientColor = sceneParams.ambientLight;
                sceneSettining.fogColor     = sceneParams.fogColor;

                sceneSettining.fog              = sceneParams.fog;
                sceneSettining.fogDensity       = sceneParams.fogDensity;
                sceneSettining.fogStartDistance = sceneParams.fogStartDistance;
                sceneSettining.fogEndDistance   = sceneParams.fogEndDistance;

                sceneSettining.skyBox = sceneParams.skyBox;
            }

            _sceneGO = sceneGo;
            sceneBundle = bundle;

            // An inactive environment keeps the new scene hidden until Activation shows it. An
            // active one applies the settings at once, because its Activation has already run.
            if (activated)
                ApplaySceneSettining();
            else
                sceneGo.SetActive(false);
        }

        /// <summary>
        /// Baked probes captured on the first call, so every multiplier scales the captured values
        /// rather than the last result. For example, calling with 0.5 and then 2 leaves the probes
        /// at twice the captured values, not at their original level.
        /// </summary>
        UnityEngine.Rendering.SphericalHarmonicsL2[] storedLighprobes;
        public void ModifyLighprobes(float multipler)
        {
            if (storedLighprobes == null)
                storedLighprobes = LightmapSettings.lightProbes.bakedProbes;
            UnityEngine.Rendering.SphericalHarmonicsL2[] sh = new UnityEngine.Rendering.SphericalHarmonicsL2[storedLighprobes.Length];
            for (int i = 0; i < sh.Length; i++)
            {
                sh[i] = storedLighprobes[i] * multipler;
            }
            LightmapSettings.lightProbes.bakedProbes = sh;
        }

        private void ApplaySceneSettining()
        {
            LightmapSettings.lightmaps = sceneSettining.lmData;
            LightmapSettings.lightmapsMode = sceneSettining.lmMode;
            LightmapSettings.lightProbes = sceneSettining.lightProbes;

            RenderSettings.ambientLight = sceneSettining.ambientColor;
            RenderSettings.fogColor = sceneSettining.fogColor;

            RenderSettings.skybox = sceneSettining.skyBox;

            RenderSettings.fogMode = sceneSettining.fog;
            RenderSettings.fogDensity = sceneSettining.fogDensity;
            RenderSettings.fogStartDistance = sceneSettining.fogStartDistance;
            RenderSettings.fogEndDistance = sceneSettining.fogEndDistance;
        }

        /// <summary>
        /// A removed environment logs an issue metric and throws instead of updating. Otherwise the
        /// gui, an enabled camera controller, the routine chain and the escape key are handled, in
        /// that order.
        /// </summary>
        public virtual void Update()
        {
            if (_removed)
            {
                Metrics.LogEvent("issue", new MetricEventParam("environment", new MetricEventParam(ToString(), "update_removed")));
                throw new Exception("Update removed environment " + ToString());
            }

            if (gui != null) gui.Update();
            if (_cameraController != null && _cameraController.enabled)
                _cameraController.Update();

            // The next link is read before r updates, so the walk follows the chain as it stood
            // before that update.
            for (Routine routeNext = routineRoot.GetNext(), r = routeNext; r != null; r = routeNext)
            {
                routeNext = r.GetNext();
                r.Update();
            }

            if (UnityEngine.Input.GetKeyDown(KeyCode.Escape))
                Escape(false);
        }

        public bool escapeEmulated
        {
            get;
            private set;
        }

        bool escapeLocked = false;
        /// <summary>
        /// escapeLocked ignores further presses until the queued handler has run, so a press
        /// invokes at most one handler, and with no handlers the press is ignored. The top handler
        /// is popped only if it returns true. escapeEmulated holds the caller's flag from the press
        /// until the handler finishes: the key check in Update passes false, and other callers
        /// default to true.
        /// </summary>
        public void Escape(bool emulated = true)
        {
            if (escapeLocked)
                return;
            if (escapeActions.Count > 0)
            {
                escapeLocked = true;
                escapeEmulated = emulated;
                ExecuteBeforeUpdate(() =>
                {
                    escapeLocked = false;
                    if (escapeActions.Peek().Invoke())
                        escapeActions.Pop();
                    escapeEmulated = false;
                }, "EnvEscape");
            }
        }
    }

    /// <summary>
    /// Lightmap, probe, fog and skybox values stored on a scene prefab. SetScene copies them into
    /// the environment's settings.
    /// </summary>
    public class SceneParams : MonoBehaviour
    {
        public int lightmapsCount;
        public LightmapsMode lightmapMode;
        public Texture2D[] lightmapLight;
        public Texture2D[] lightmapDir;

        public string name;

        [SerializeField]
        private RendererInfo[] renderersList;

        [SerializeField]
        public LightProbes probes;


        [Serializable]
        private struct RendererInfo
        {
            public Renderer renderer;
            public int lightmapIndex;
            public Vector4 lightmapOffsetScale;
        }

        public FogMode fog;
        public float fogDensity;
        public float fogStartDistance;
        public float fogEndDistance;
        public Color fogColor;

        public Color ambientLight;

        public Material skyBox;

        /// <summary>
        /// Restores each listed renderer's lightmap index and scale-offset, skipping null
        /// renderers, and then sets the global light probes to this scene's probes.
        /// </summary>
        public void Applay()
        {
            foreach (RendererInfo ri in renderersList)
            {
                if (ri.renderer != null)
                {
                    ri.renderer.lightmapIndex = ri.lightmapIndex;
                    ri.renderer.lightmapScaleOffset = ri.lightmapOffsetScale;
                }
            }
            LightmapSettings.lightProbes = probes;
        }
    }
}
