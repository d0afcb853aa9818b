/*
 * Turns a finger's 0..1 place on the track into a number between min and max, clamps it, and moves
 * the runner to match. Listeners hear only about finger moves that change the number.
 */
using System;
using UnityEngine;

namespace LanteTra.UI.Advanced
{
    /// <summary>
    /// A slider of a number from min to max; onChange tells each new value.
    /// </summary>
    public class FloatSlider : SliderBase
    {
        public readonly float min;
        public readonly float max;
        float _value;

        public event Action<FloatSlider, float> onChange;

        public FloatSlider(float min, float max, float current)
        {
            this.min = min;
            // A max below min collapses the range to min, so value always stays min and the runner
            // sits at the left end.
            this.max = max > min ? max : min;
            value = current;
        }

        public float value
        {
            get { return _value; }
            set
            {
                _value = Mathf.Clamp(value, min, max);
                position = max > min ? (_value - min) / (max - min) : 0f;
            }
        }

        protected override void SetFromFinger(float p)
        {
            float v = Mathf.Lerp(min, max, p);
            if (v == _value)
                return;
            value = v;
            if (onChange != null)
                onChange(this, _value);
            DispatchEvent(EventType.change);
        }
    }
}
