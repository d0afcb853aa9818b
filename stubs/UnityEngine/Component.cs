// Stand-in for Unity's Component and Behaviour: parts attached to a GameObject.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        GameObject m_GameObject;

        internal virtual void AttachTo(GameObject go) { m_GameObject = go; }

        public GameObject gameObject { get { return m_GameObject; } }
        public Transform transform { get { return m_GameObject != null ? m_GameObject.transform : null; } }
        public override string name
        {
            get { return m_GameObject != null ? m_GameObject.name : base.name; }
            set { if (m_GameObject != null) m_GameObject.name = value; else base.name = value; }
        }
        public string tag
        {
            get { return m_GameObject != null ? m_GameObject.tag : "Untagged"; }
            set { if (m_GameObject != null) m_GameObject.tag = value; }
        }
        public bool CompareTag(string tag) { return this.tag == tag; }

        public T GetComponent<T>() { return m_GameObject != null ? m_GameObject.GetComponent<T>() : default(T); }
        public Component GetComponent(Type type) { return m_GameObject != null ? m_GameObject.GetComponent(type) : null; }
        public Component GetComponent(string type) { return m_GameObject != null ? m_GameObject.GetComponent(type) : null; }
        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }
        public T[] GetComponents<T>() { return m_GameObject != null ? m_GameObject.GetComponents<T>() : new T[0]; }
        public void GetComponents<T>(List<T> results) { if (m_GameObject != null) m_GameObject.GetComponents(results); }
        public Component[] GetComponents(Type type) { return m_GameObject != null ? m_GameObject.GetComponents(type) : new Component[0]; }
        public T GetComponentInChildren<T>() { return m_GameObject != null ? m_GameObject.GetComponentInChildren<T>() : default(T); }
        public T GetComponentInChildren<T>(bool includeInactive) { return m_GameObject != null ? m_GameObject.GetComponentInChildren<T>(includeInactive) : default(T); }
        public Component GetComponentInChildren(Type t) { return m_GameObject != null ? m_GameObject.GetComponentInChildren(t) : null; }
        public T[] GetComponentsInChildren<T>() { return m_GameObject != null ? m_GameObject.GetComponentsInChildren<T>() : new T[0]; }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_GameObject != null ? m_GameObject.GetComponentsInChildren<T>(includeInactive) : new T[0]; }
        public void GetComponentsInChildren<T>(List<T> results) { if (m_GameObject != null) m_GameObject.GetComponentsInChildren(results); }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { if (m_GameObject != null) m_GameObject.GetComponentsInChildren(includeInactive, results); }
        public Component[] GetComponentsInChildren(Type t) { return m_GameObject != null ? m_GameObject.GetComponentsInChildren(t) : new Component[0]; }
        public Component[] GetComponentsInChildren(Type t, bool includeInactive) { return m_GameObject != null ? m_GameObject.GetComponentsInChildren(t, includeInactive) : new Component[0]; }
        public T GetComponentInParent<T>() { return m_GameObject != null ? m_GameObject.GetComponentInParent<T>() : default(T); }
        public T[] GetComponentsInParent<T>() { return m_GameObject != null ? m_GameObject.GetComponentsInParent<T>() : new T[0]; }
        public T[] GetComponentsInParent<T>(bool includeInactive) { return m_GameObject != null ? m_GameObject.GetComponentsInParent<T>(includeInactive) : new T[0]; }

        public void SendMessage(string methodName) { if (m_GameObject != null) m_GameObject.SendMessage(methodName); }
        public void SendMessage(string methodName, object value) { if (m_GameObject != null) m_GameObject.SendMessage(methodName, value); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { if (m_GameObject != null) m_GameObject.SendMessage(methodName, value, options); }
        public void BroadcastMessage(string methodName) { if (m_GameObject != null) m_GameObject.BroadcastMessage(methodName); }
        public void BroadcastMessage(string methodName, object parameter) { if (m_GameObject != null) m_GameObject.BroadcastMessage(methodName, parameter); }

        internal virtual Component CloneComponent()
        {
            Component copy = (Component)MemberwiseClone();
            copy.GiveNewIdentity();
            return copy;
        }

        internal override Object CloneAsset()
        {
            if (m_GameObject == null) return base.CloneAsset();
            return Instantiate(this);
        }

        internal override void DestroyNow()
        {
            if (m_Destroyed) return;
            if (this is Transform)
            {
                if (m_GameObject != null) m_GameObject.DestroyNow();
                return;
            }
            MonoBehaviour mb = this as MonoBehaviour;
            if (mb != null)
            {
                if (mb.m_Awoken)
                {
                    if (mb.enabled && m_GameObject != null && m_GameObject.activeInHierarchy) MonoBehaviour.Call(mb, "OnDisable");
                    MonoBehaviour.Call(mb, "OnDestroy");
                }
                MonoBehaviour.s_Live.Remove(mb);
            }
            if (m_GameObject != null) m_GameObject.RemoveComponent(this);
            m_Destroyed = true;
        }
    }

    public class Behaviour : Component
    {
        bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                MonoBehaviour mb = this as MonoBehaviour;
                if (mb != null && gameObject != null && gameObject.activeInHierarchy)
                {
                    if (value)
                    {
                        mb.EnsureAwake();
                        MonoBehaviour.Call(mb, "OnEnable");
                    }
                    else if (mb.m_Awoken)
                    {
                        MonoBehaviour.Call(mb, "OnDisable");
                    }
                }
            }
        }
        public bool isActiveAndEnabled { get { return m_Enabled && gameObject != null && gameObject.activeInHierarchy; } }
    }
}
