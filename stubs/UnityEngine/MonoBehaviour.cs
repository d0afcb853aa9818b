// Stand-in for Unity's MonoBehaviour: script messages called by reflection, coroutines and Invoke, driven by the host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        /// <summary>Host: every live MonoBehaviour, in creation order.</summary>
        internal static readonly List<MonoBehaviour> s_Live = new List<MonoBehaviour>();
        /// <summary>Counts HostFrame calls; a coroutine resumes at most once per frame, and not in the frame it yielded.</summary>
        internal static int s_HostFrameIndex;
        internal static IReadOnlyList<MonoBehaviour> Live { get { return s_Live; } }
        /// <summary>Host: the same registry (the Player's name for it).</summary>
        internal static IReadOnlyList<MonoBehaviour> live { get { return s_Live; } }

        internal bool m_Awoken;
        internal bool m_Started;
        List<Coroutine> m_Coroutines = new List<Coroutine>();
        List<InvokeEntry> m_Invokes = new List<InvokeEntry>();

        class InvokeEntry
        {
            public string method;
            public float due;
        }

        public static void print(object message) { Debug.Log(message); }

        internal void EnsureAwake()
        {
            if (m_Awoken) return;
            m_Awoken = true;
            Call(this, "Awake");
        }

        internal override Component CloneComponent()
        {
            MonoBehaviour copy = (MonoBehaviour)base.CloneComponent();
            copy.m_Awoken = false;
            copy.m_Started = false;
            copy.m_Coroutines = new List<Coroutine>();
            copy.m_Invokes = new List<InvokeEntry>();
            return copy;
        }

        // ---- reflection messages ----

        static readonly Dictionary<string, MethodInfo> s_Methods = new Dictionary<string, MethodInfo>();

        /// <summary>The script's own method of that name taking paramCount parameters (any visibility, base classes too), or null.</summary>
        internal static MethodInfo FindMethod(Type type, string name, int paramCount)
        {
            string key = type.AssemblyQualifiedName + "|" + name + "|" + paramCount;
            MethodInfo m;
            if (s_Methods.TryGetValue(key, out m)) return m;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (mi.Name == name && mi.GetParameters().Length == paramCount && !mi.ContainsGenericParameters)
                    {
                        m = mi;
                        break;
                    }
                }
                if (m != null) break;
            }
            s_Methods[key] = m;
            return m;
        }

        /// <summary>Host: calls a script message (Awake, Start, Update, OnDestroy…) if the script has it. Exceptions are logged, as the engine does.
        /// With an argument, a one-parameter method is preferred, else the parameterless one.</summary>
        internal static bool Call(MonoBehaviour mb, string method, object arg = null)
        {
            MethodInfo m = arg != null ? FindMethod(mb.GetType(), method, 1) : null;
            if (m == null) m = FindMethod(mb.GetType(), method, 0);
            if (m == null) return false;
            try
            {
                object[] args = m.GetParameters().Length == 1 ? new[] { arg } : null;
                object result = m.Invoke(mb, args);
                IEnumerator routine = result as IEnumerator;
                if (routine != null) mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            return true;
        }

        /// <summary>Host: one engine frame for scripts: Start (first time), Update, coroutines, Invoke timers, LateUpdate, delayed destroys.</summary>
        internal static void HostFrame()
        {
            s_HostFrameIndex++;
            MonoBehaviour[] all = s_Live.ToArray();
            foreach (MonoBehaviour mb in all)
            {
                if (!mb.m_Destroyed && !mb.m_Started && mb.isActiveAndEnabled)
                {
                    mb.m_Started = true;
                    Call(mb, "Start");
                }
            }
            foreach (MonoBehaviour mb in all)
                if (!mb.m_Destroyed && mb.m_Started && mb.isActiveAndEnabled) Call(mb, "Update");
            foreach (MonoBehaviour mb in all)
                if (!mb.m_Destroyed && mb.isActiveAndEnabled) mb.StepInvokes();
            foreach (MonoBehaviour mb in all)
                if (!mb.m_Destroyed && mb.isActiveAndEnabled) mb.StepCoroutines();
            foreach (MonoBehaviour mb in all)
                if (!mb.m_Destroyed && mb.m_Started && mb.isActiveAndEnabled) Call(mb, "LateUpdate");
            HostProcessDelayedDestroys();
        }

        /// <summary>Host: sends an engine message to every live, active script, e.g. OnApplicationPause(true), OnApplicationFocus(false), OnApplicationQuit.</summary>
        internal static void HostBroadcast(string method, object arg = null)
        {
            foreach (MonoBehaviour mb in s_Live.ToArray())
                if (!mb.m_Destroyed && mb.isActiveAndEnabled) Call(mb, method, arg);
        }

        // ---- coroutines ----

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            Coroutine co = new Coroutine(routine);
            if (co.Step()) m_Coroutines.Add(co);
            return co;
        }

        void StepCoroutines()
        {
            foreach (Coroutine co in m_Coroutines.ToArray())
            {
                if (co.m_Done || !co.Step())
                {
                    co.m_Done = true;
                    m_Coroutines.Remove(co);
                }
            }
        }

        // ---- Invoke ----

        public void Invoke(string methodName, float time)
        {
            m_Invokes.Add(new InvokeEntry { method = methodName, due = Time.time + time });
        }

        void StepInvokes()
        {
            foreach (InvokeEntry e in m_Invokes.ToArray())
            {
                if (e.due > Time.time) continue;
                m_Invokes.Remove(e);
                Call(this, e.method);
            }
        }
    }

    public class YieldInstruction { }

    /// <summary>A running coroutine: an iterator resumed once per frame until it ends.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        object m_Waiting;
        float m_WaitUntil;
        internal bool m_Done;
        int m_LastStepFrame = -1;

        internal Coroutine(IEnumerator routine)
        {
            m_Stack.Push(routine);
        }

        /// <summary>Advances the coroutine; false when it has finished.</summary>
        internal bool Step()
        {
            if (m_Done) return false;
            if (m_LastStepFrame == MonoBehaviour.s_HostFrameIndex) return true;
            if (!ReadyToResume()) return true;
            m_LastStepFrame = MonoBehaviour.s_HostFrameIndex;
            m_Waiting = null;
            while (m_Stack.Count > 0)
            {
                IEnumerator top = m_Stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    m_Done = true;
                    return false;
                }
                if (!more)
                {
                    m_Stack.Pop();
                    continue;
                }
                object current = top.Current;
                IEnumerator nested = current as IEnumerator;
                if (nested != null && !(current is CustomYieldInstruction))
                {
                    m_Stack.Push(nested);
                    continue;
                }
                m_Waiting = current;
                if (current is WaitForSeconds) m_WaitUntil = Time.time + ((WaitForSeconds)current).m_Seconds;
                else if (current is WaitForSecondsRealtime) m_WaitUntil = Time.realtimeSinceStartup + ((WaitForSecondsRealtime)current).waitTime;
                return true;
            }
            m_Done = true;
            return false;
        }

        bool ReadyToResume()
        {
            object w = m_Waiting;
            if (w == null) return true;
            if (w is WaitForSeconds) return Time.time >= m_WaitUntil;
            if (w is WaitForSecondsRealtime) return Time.realtimeSinceStartup >= m_WaitUntil;
            if (w is Coroutine) return ((Coroutine)w).m_Done;
            if (w is CustomYieldInstruction) return !((CustomYieldInstruction)w).keepWaiting;
            if (w is AsyncOperation) return ((AsyncOperation)w).isDone;
            return true;
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float m_WaitUntil = -1f;
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; }
        public override bool keepWaiting
        {
            get
            {
                if (m_WaitUntil < 0f) m_WaitUntil = Time.realtimeSinceStartup + waitTime;
                bool wait = Time.realtimeSinceStartup < m_WaitUntil;
                if (!wait) m_WaitUntil = -1f;
                return wait;
            }
        }
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting { get { return !m_Predicate(); } }
    }
    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting { get { return m_Predicate(); } }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; } = true;
        public float progress { get { return isDone ? 1f : 0f; } }
        public int priority { get; set; }
        public event Action<AsyncOperation> completed
        {
            add { if (isDone) value(this); }
            remove { }
        }
    }
}
