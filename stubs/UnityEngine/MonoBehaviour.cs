// Stand-in for Unity's MonoBehaviour: script messages called by reflection, driven by the host.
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
        /// <summary>Host: the same registry (the Player's name for it).</summary>
        internal static IReadOnlyList<MonoBehaviour> live { get { return s_Live; } }

        internal bool m_Awoken;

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
                m.Invoke(mb, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            return true;
        }

        /// <summary>Host: sends an engine message to every live, active script, e.g. OnApplicationPause(true), OnApplicationFocus(false), OnApplicationQuit.</summary>
        internal static void HostBroadcast(string method, object arg = null)
        {
            foreach (MonoBehaviour mb in s_Live.ToArray())
                if (!mb.m_Destroyed && mb.isActiveAndEnabled) Call(mb, method, arg);
        }
    }

    public class YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public class AsyncOperation : YieldInstruction
    {
    }
}
