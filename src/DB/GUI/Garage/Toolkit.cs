/*
 * Base for full-screen GUI panels. Each panel owns a full-size, non-obstructing container attached
 * to the UI root. The container is shown on Activation, hidden on Deactivation and removed on
 * Remove, and flags record the activated and removed states.
 */
using LanteTra.UI;
using System;

namespace DB.GUI.Garage
{
    public abstract class Toolkit
    {
        public readonly Rect container;
        private bool _activated;
        private bool _removed;

        public Toolkit() 
        {
            container = new Rect().Style("width:100%;height:100%;").SetObstruct(false).AppendToRoot() as Rect;
        }

        public abstract bool StopRendering();

        public bool activated { get { return _activated; } }

        public virtual void Activation(Action onComplited)
        {
            _activated = true;
            container.Show();
        }

        public virtual void Deactivation(Action onComplited)
        {
            _activated = false;
            container.Hide();
        }

        public virtual void Update() { }

        /// <summary>
        /// By default deactivation is always allowed; a subclass can override this to refuse.
        /// </summary>
        public virtual bool TryDeactivate()
        {
            return true;
        }

        public bool removed { get { return _removed; } }

        public virtual void Remove()
        {
            _removed = true;
            container.Remove();
        }
    }
}
