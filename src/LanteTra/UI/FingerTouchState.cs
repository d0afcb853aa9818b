using System;
using UnityEngine;

namespace LanteTra.UI
{
    /// <summary>
    /// One finger on the screen, from touch down to touch up, in GUI pixels (origin top-left).
    /// onUpdate is raised each frame the finger is down (after it moved or stood), onEnded once
    /// when it is lifted; both are cleared after the end.
    /// </summary>
    public class FingerTouchState
    {
        public readonly int fingerId;

        public FingerState state { get; internal set; }
        public Vector2 position { get; internal set; }
        public Vector2 startPosition { get; internal set; }

        /// <summary>
        /// Where the drag began (the touch-down point until the finger starts dragging).
        /// </summary>
        public Vector2 dragStartPosition { get; internal set; }

        /// <summary>
        /// How far the finger went since the drag began.
        /// </summary>
        public Vector2 dragOffset
        {
            get { return position - dragStartPosition; }
        }

        /// <summary>
        /// Movement since the previous frame.
        /// </summary>
        public Vector2 deltaPosition { get; internal set; }

        /// <summary>
        /// The element the finger went down on, null over empty space.
        /// </summary>
        public Element downElement { get; internal set; }

        /// <summary>
        /// The element under the finger now.
        /// </summary>
        public Element overElement { get; internal set; }

        /// <summary>
        /// Seconds since the finger went down.
        /// </summary>
        public float time { get; internal set; }

        /// <summary>
        /// Set once the finger moved farther than the drag threshold from its start.
        /// </summary>
        public bool dragging { get; internal set; }

        public event Action<FingerTouchState> onUpdate;
        public event Action<FingerTouchState> onEnded;

        public FingerTouchState(int fingerId, Vector2 position)
        {
            this.fingerId = fingerId;
            this.position = position;
            this.startPosition = position;
            this.dragStartPosition = position;
            this.deltaPosition = Vector2.zero;
            this.state = FingerState.touchBegin;
        }

        internal void RaiseUpdate()
        {
            if (onUpdate != null)
                onUpdate(this);
        }

        internal void RaiseEnded()
        {
            if (onEnded != null)
                onEnded(this);
            onUpdate = null;
            onEnded = null;
        }
    }
}
