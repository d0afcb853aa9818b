using System;
using LanteTra.UI;

using Rect = LanteTra.UI.Rect;
using Event = LanteTra.UI.Event;

namespace DB.GUI.Race
{
    /// <summary>
    /// The gas pedal of the tire heating: the lower right of the screen. Holding a finger there
    /// gives full throttle, lifting it gives none; each change is reported to onThrottleChanged.
    /// </summary>
    public class ThrottleControl : Rect
    {
        readonly Action<float> onThrottleChanged;
        int fingers;

        public ThrottleControl(Action<float> onThrottleChanged, Element parent) : base()
        {
            this.onThrottleChanged = onThrottleChanged;
            Style("width:0.6sh;height:0.6sh;right:0px;bottom:0px;z-index:5;")
                .SetName("ThrottleControl")
                .AppendTo(parent);

            OnFingerDown((Element s, Event e) =>
            {
                if (removed)
                    return;
                fingers++;
                if (fingers == 1)
                    SetThrottle(1f);
                e.touchState.onEnded += (t) =>
                {
                    fingers = Math.Max(0, fingers - 1);
                    if (fingers == 0 && !removed)
                        SetThrottle(0f);
                };
            });
        }

        /// <summary>
        /// The throttle the pedal gives now: 1 while pressed, else 0.
        /// </summary>
        public float throttle
        {
            get;
            private set;
        }

        void SetThrottle(float value)
        {
            throttle = value;
            if (onThrottleChanged != null)
                onThrottleChanged(value);
        }
    }
}
