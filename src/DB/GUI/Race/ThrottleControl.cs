using System;
using LanteTra.UI;

using Rect = LanteTra.UI.Rect;
using Event = LanteTra.UI.Event;

namespace DB.GUI.Race
{
    /// <summary>
    /// The gas pedal of the tire heating and the classic start: the lower right of the screen. The
    /// finger's down presses the pedal (full throttle) and the end of that touch lets it go (none),
    /// as the coaching asks ("press the throttle", "drop the throttle"); each change is reported to
    /// onThrottleChanged.
    /// </summary>
    public class ThrottleControl : Rect
    {
        readonly Action<float> onThrottleChanged;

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
                SetThrottle(1f);
                e.touchState.onEnded += delegate (FingerTouchState f) { Release(); };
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

        /// <summary>
        /// Lets the pedal go (reported as a change when it was pressed).
        /// </summary>
        public ThrottleControl Release()
        {
            if (throttle != 0f)
                SetThrottle(0f);
            return this;
        }

        void SetThrottle(float value)
        {
            throttle = value;
            if (onThrottleChanged != null)
                onThrottleChanged(value);
        }
    }
}
