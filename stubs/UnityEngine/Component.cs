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

        public T GetComponent<T>() { return m_GameObject != null ? m_GameObject.GetComponent<T>() : default(T); }
        public T GetComponentInChildren<T>() { return m_GameObject != null ? m_GameObject.GetComponentInChildren<T>() : default(T); }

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
            // Destroying a Transform here destroys its whole GameObject. Unity refuses this and
            // logs an error asking for the GameObject to be destroyed instead.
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
