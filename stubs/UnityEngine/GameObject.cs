// Stand-in for Unity's GameObject: active state, layer, tag, components and the host's registry of live objects.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        /// <summary>Host: every live (not destroyed) GameObject, in creation order.</summary>
        internal static readonly List<GameObject> s_All = new List<GameObject>();
        /// <summary>Host: the same registry (the Player's name for it).</summary>
        internal static IReadOnlyList<GameObject> live { get { return s_All; } }

        internal readonly List<Component> m_Components = new List<Component>();
        readonly Transform m_Transform;
        bool m_ActiveSelf = true;
        internal bool m_DontDestroyOnLoad;
        /// <summary>A loaded asset (prefab), not a scene object: its scripts are not awoken or updated, Find does not see it.</summary>
        internal bool m_IsAsset;

        internal static GameObject CreateAsset(string name)
        {
            GameObject go = new GameObject(name, false);
            go.m_IsAsset = true;
            return go;
        }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, true) { }

        GameObject(string name, bool register)
        {
            this.name = name;
            m_Transform = new Transform();
            m_Transform.AttachTo(this);
            m_Components.Add(m_Transform);
            if (register) s_All.Add(this);
        }

        public Transform transform { get { return m_Transform; } }
        /// <summary>
        /// Any int is stored here; Unity accepts only 0 to 31 and logs an error for other values.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted here; Unity throws a UnityException when the tag is not defined
        /// in its tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public bool activeSelf { get { return m_ActiveSelf; } }
        public bool activeInHierarchy
        {
            get
            {
                if (!m_ActiveSelf || m_Destroyed) return false;
                Transform p = m_Transform.parent;
                return p == null || p.gameObject.activeInHierarchy;
            }
        }

        /// <summary>
        /// Plain string equality here; for a tag that is not defined, Unity also logs an error
        /// rather than just returning false.
        /// </summary>
        public bool CompareTag(string tag) { return this.tag == tag; }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            List<KeyValuePair<GameObject, bool>> before = Snapshot(this);
            m_ActiveSelf = value;
            NotifyActivation(before);
        }

        internal static List<KeyValuePair<GameObject, bool>> Snapshot(GameObject root)
        {
            List<KeyValuePair<GameObject, bool>> list = new List<KeyValuePair<GameObject, bool>>();
            Collect(root, list);
            return list;
        }
        static void Collect(GameObject go, List<KeyValuePair<GameObject, bool>> list)
        {
            list.Add(new KeyValuePair<GameObject, bool>(go, go.activeInHierarchy));
            foreach (Transform child in go.m_Transform.ChildList) Collect(child.gameObject, list);
        }
        internal static void NotifyActivation(List<KeyValuePair<GameObject, bool>> before)
        {
            foreach (KeyValuePair<GameObject, bool> entry in before)
            {
                GameObject go = entry.Key;
                bool now = go.activeInHierarchy;
                if (now == entry.Value) continue;
                foreach (Component c in go.m_Components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb == null) continue;
                    if (now)
                    {
                        mb.EnsureAwake();
                        if (mb.enabled) MonoBehaviour.Call(mb, "OnEnable");
                    }
                    else if (mb.enabled && mb.m_Awoken)
                    {
                        MonoBehaviour.Call(mb, "OnDisable");
                    }
                }
            }
        }

        // ---- components ----

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type componentType)
        {
            if (componentType == null) throw new ArgumentNullException("componentType");
            if (componentType == typeof(Transform)) return m_Transform;
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type t in new[] { req.m_Type0 })
                    if (t != null && GetComponent(t) == null) AddComponent(t);
            }
            Component c = (Component)Activator.CreateInstance(componentType, true);
            c.AttachTo(this);
            if (componentType.GetCustomAttributes(typeof(DisallowMultipleComponent), true).Length > 0 && GetComponent(componentType) != null)
                return GetComponent(componentType);
            m_Components.Add(c);
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null && !m_IsAsset)
            {
                MonoBehaviour.s_Live.Add(mb);
                if (activeInHierarchy)
                {
                    mb.EnsureAwake();
                    if (mb.enabled) MonoBehaviour.Call(mb, "OnEnable");
                }
            }
            return c;
        }

        internal void AddClonedComponent(Component c)
        {
            c.AttachTo(this);
            m_Components.Add(c);
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null) MonoBehaviour.s_Live.Add(mb);
        }

        internal void RemoveComponent(Component c) { m_Components.Remove(c); }

        public T GetComponent<T>()
        {
            foreach (Component c in m_Components)
                if (c is T && !c.m_Destroyed) return (T)(object)c;
            return default(T);
        }
        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
                if (type.IsInstanceOfType(c) && !c.m_Destroyed) return c;
            return null;
        }
        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            GetComponents(list);
            return list.ToArray();
        }
        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            foreach (Component c in m_Components)
                if (c is T && !c.m_Destroyed) results.Add((T)(object)c);
        }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            GatherChildren(this, includeInactive, list, true);
            return list.Count > 0 ? list[0] : default(T);
        }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            GatherChildren(this, includeInactive, list, false);
            return list.ToArray();
        }

        static void GatherChildren<T>(GameObject go, bool includeInactive, List<T> list, bool firstOnly)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            foreach (Component c in go.m_Components)
            {
                if (c is T && !c.m_Destroyed)
                {
                    list.Add((T)(object)c);
                    if (firstOnly) return;
                }
            }
            foreach (Transform child in go.m_Transform.ChildList)
            {
                GatherChildren(child.gameObject, includeInactive, list, firstOnly);
                if (firstOnly && list.Count > 0) return;
            }
        }

        // ---- destroy / clone ----

        internal override void DestroyNow()
        {
            if (m_Destroyed) return;
            foreach (Transform child in m_Transform.ChildList.ToArray()) child.gameObject.DestroyNow();
            foreach (Component c in m_Components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && mb.m_Awoken)
                {
                    if (mb.enabled && activeInHierarchy) MonoBehaviour.Call(mb, "OnDisable");
                    MonoBehaviour.Call(mb, "OnDestroy");
                }
            }
            if (m_Transform.parent != null) m_Transform.parent.ChildList.Remove(m_Transform);
            foreach (Component c in m_Components)
            {
                c.m_Destroyed = true;
                if (c is MonoBehaviour) MonoBehaviour.s_Live.Remove((MonoBehaviour)c);
            }
            m_Destroyed = true;
            s_All.Remove(this);
        }

        internal static GameObject CloneHierarchy(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject clone = new GameObject(source.name, true);
            clone.layer = source.layer;
            clone.tag = source.tag;
            clone.m_ActiveSelf = source.m_ActiveSelf;
            map[source] = clone;
            map[source.m_Transform] = clone.m_Transform;
            clone.m_Transform.CopyLocalFrom(source.m_Transform);
            foreach (Component c in source.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                Component copy = c.CloneComponent();
                clone.AddClonedComponent(copy);
                map[c] = copy;
            }
            foreach (Transform child in source.m_Transform.ChildList)
            {
                GameObject childClone = CloneHierarchy(child.gameObject, map);
                childClone.m_Transform.SetParentRaw(clone.m_Transform);
            }
            return clone;
        }

        internal static void AwakeHierarchy(GameObject root)
        {
            if (!root.activeInHierarchy) return;
            foreach (Component c in root.m_Components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && !mb.m_Awoken)
                {
                    mb.EnsureAwake();
                    if (mb.enabled) MonoBehaviour.Call(mb, "OnEnable");
                }
            }
            foreach (Transform child in root.m_Transform.ChildList.ToArray()) AwakeHierarchy(child.gameObject);
        }

        internal override Object CloneAsset() { throw new InvalidOperationException("GameObjects are cloned with their hierarchy."); }
    }
}
