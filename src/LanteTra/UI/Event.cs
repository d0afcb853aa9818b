using System;
using UnityEngine;

namespace LanteTra.UI
{
    /// <summary>
    /// One GUI event on its way from the element under the finger up through its parents.
    /// A handler (an EventHandler: sender, event) can stop it there (StopPropagation) or cancel
    /// the default action (PreventDefault).
    /// </summary>
    public class Event
    {
        public EventType eventType;

        /// <summary>
        /// The element the event started on (the top-most one under the finger).
        /// </summary>
        public Element sourceElement;

        /// <summary>
        /// Extra data of the event: the FingerTouchState for finger events.
        /// </summary>
        public object addParams;

        public bool propagationStopped { get; private set; }
        public bool defaultCanceled { get; private set; }

        public Event()
        {
        }

        public Event(EventType eventType, Element sourceElement = null, object addParams = null)
        {
            this.eventType = eventType;
            this.sourceElement = sourceElement;
            this.addParams = addParams;
        }

        /// <summary>
        /// The finger of a finger event; null for other events.
        /// </summary>
        public FingerTouchState touchState
        {
            get { return addParams as FingerTouchState; }
        }

        /// <summary>
        /// The finger's position relative to the top-left of the element the event started on.
        /// </summary>
        public Vector2 relCursorPoint
        {
            get
            {
                var finger = touchState;
                if (finger == null)
                    return Vector2.zero;
                return sourceElement != null ? finger.position - sourceElement.v2Position : finger.position;
            }
        }

        /// <summary>
        /// Parents of the current element don't get this event.
        /// </summary>
        public void StopPropagation()
        {
            propagationStopped = true;
        }

        public void PreventDefault()
        {
            defaultCanceled = true;
        }
    }
}
