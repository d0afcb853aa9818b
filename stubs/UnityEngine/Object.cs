// Stand-in for Unity's Object: names, destroyed-means-null equality, Instantiate (real copies) and Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int s_nextId = 1;
        readonly int m_InstanceID = s_nextId++;
        string m_Name = "";
        internal bool m_Destroyed;
        static readonly List<KeyValuePair<float, Object>> s_delayed = new List<KeyValuePair<float, Object>>();

        public virtual string name
        {
            get { return m_Name; }
            set { m_Name = value ?? ""; }
        }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_Destroyed; }

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = IsNull(x), yNull = IsNull(y);
            if (xNull && yNull) return true;
            if (xNull || yNull) return false;
            return ReferenceEquals(x, y);
        }
        public static bool operator !=(Object x, Object y) { return !(x == y); }
        public static implicit operator bool(Object exists) { return !IsNull(exists); }

        public override bool Equals(object other)
        {
            Object o = other as Object;
            if (o == null && other != null && !(other is Object)) return false;
            return this == o;
        }
        public override int GetHashCode() { return m_InstanceID; }
        public override string ToString() { return m_Name + " (" + GetType().FullName + ")"; }

        // ---- destroy ----

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            if (t > 0f)
            {
                s_delayed.Add(new KeyValuePair<float, Object>(Time.time + t, obj));
                return;
            }
            // With no delay, the object counts as destroyed at once, so == null is true on the
            // very next line. Unity waits until the end of the current frame before it really
            // destroys the object.
            obj.DestroyNow();
        }

        internal virtual void DestroyNow() { m_Destroyed = true; }

        /// <summary>Host: destroys objects whose Destroy(obj, t) delay has passed.</summary>
        internal static void HostProcessDelayedDestroys()
        {
            for (int i = s_delayed.Count - 1; i >= 0; i--)
            {
                if (s_delayed[i].Key <= Time.time)
                {
                    Object o = s_delayed[i].Value;
                    s_delayed.RemoveAt(i);
                    if (!IsNull(o)) o.DestroyNow();
                }
            }
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if (go == null && target is Component) go = ((Component)target).gameObject;
            if (go != null) go.transform.root.gameObject.m_DontDestroyOnLoad = true;
        }

        // ---- instantiate ----

        public static Object Instantiate(Object original) { return CloneAny(original, null, false, null); }
        public static T Instantiate<T>(T original) where T : Object { return (T)CloneAny(original, null, false, null); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)CloneAny(original, null, false, new KeyValuePair<Vector3, Quaternion>(position, rotation));
        }

        static Object CloneAny(Object original, Transform parent, bool worldStays, KeyValuePair<Vector3, Quaternion>? pose)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject sourceGo = original as GameObject;
            Component sourceComponent = original as Component;
            if (sourceComponent != null) sourceGo = sourceComponent.gameObject;
            if (sourceGo == null)
            {
                Object copy = original.CloneAsset();
                copy.name = original.name + "(Clone)";
                return copy;
            }

            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject clone = GameObject.CloneHierarchy(sourceGo, map);
            clone.name = sourceGo.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map) RemapReferences(pair.Value, map);

            Transform t = clone.transform;
            if (parent != null) t.SetParent(parent, worldStays);
            if (pose.HasValue)
            {
                t.position = pose.Value.Key;
                t.rotation = pose.Value.Value;
            }
            GameObject.AwakeHierarchy(clone);
            if (sourceComponent != null) return map[sourceComponent];
            return clone;
        }

        /// <summary>Copy of a non-scene object (asset): shallow copy, arrays and lists duplicated by the types that own them.</summary>
        internal virtual Object CloneAsset()
        {
            Object copy = (Object)MemberwiseClone();
            copy.GiveNewIdentity();
            return copy;
        }

        internal void GiveNewIdentity()
        {
            typeof(Object).GetField("m_InstanceID", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(this, s_nextId++);
            m_Destroyed = false;
        }

        static void RemapReferences(Object target, Dictionary<Object, Object> map)
        {
            if (!(target is MonoBehaviour)) return;
            for (Type type = target.GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType)
            {
                foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly) continue;
                    object value = f.GetValue(target);
                    Object uo = value as Object;
                    if (!ReferenceEquals(uo, null))
                    {
                        Object mapped;
                        if (map.TryGetValue(uo, out mapped)) f.SetValue(target, mapped);
                        continue;
                    }
                    // Only arrays are rewritten. A List<T> field of Objects keeps pointing into
                    // the original hierarchy, whereas Unity's Instantiate also remaps serialized
                    // lists to the clones.
                    Array arr = value as Array;
                    if (arr != null && typeof(Object).IsAssignableFrom(f.FieldType.GetElementType() ?? typeof(object)))
                    {
                        Array copy = (Array)arr.Clone();
                        for (int i = 0; i < copy.Length; i++)
                        {
                            Object e = copy.GetValue(i) as Object;
                            Object mapped;
                            if (!ReferenceEquals(e, null) && map.TryGetValue(e, out mapped)) copy.SetValue(mapped, i);
                        }
                        f.SetValue(target, copy);
                    }
                }
            }
        }
    }
}
