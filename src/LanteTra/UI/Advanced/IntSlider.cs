/*
 * Turns a finger's 0..1 place into the nearest of variantsCount whole steps, clamps and stores it,
 * and moves the runner to that step's share of the track. Listeners hear only about finger moves
 * that change the step. Ticks are placed in Update because they depend on the box's measured
 * width.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LanteTra.UI.Advanced
{
    /// <summary>
    /// A slider of one of variantsCount steps (0..variantsCount-1), with a tick at each step;
    /// onChange tells each new step.
    /// </summary>
    public class IntSlider : SliderBase
    {
        public readonly int variantsCount;
        int _value;
        readonly List<TexturedRect> tics = new List<TexturedRect>();

        public event Action<IntSlider, int> onChange;

        public IntSlider(int variantsCount)
        {
            // At least one step, so variantsCount - 1 is never negative.
            this.variantsCount = Mathf.Max(1, variantsCount);
        }

        public int value
        {
            get { return _value; }
            set
            {
                _value = Mathf.Clamp(value, 0, variantsCount - 1);
                position = variantsCount > 1 ? _value / (float)(variantsCount - 1) : 0f;
            }
        }

        /// <summary>
        /// A tick sprite of the given width at each step.
        /// </summary>
        public IntSlider SetTics(Unit width, AtlasSprite sprite)
        {
            // Old ticks are removed first, so calling this again replaces them instead of adding
            // more.
            foreach (var t in tics)
                t.Remove();
            tics.Clear();
            for (int i = 0; i < variantsCount; i++)
            {
                var tic = new TexturedRect().SetSprite(sprite, SpriteSetMode.textureAndSize);
                tic.width = width;
                tic.IgnoreEvents(true);
                tic.middle = new Unit(0f);
                tic.zIndex = 1;
                tic.AppendTo(this);
                tics.Add(tic);
            }

            return this;
        }

        public override void Update()
        {
            base.Update();
            for (int i = 0; i < tics.Count; i++)
            {
                // Each tick's centre sits at its step's share of the width, as the runner's does
                // in the base Update.
                float p = variantsCount > 1 ? i / (float)(variantsCount - 1) : 0f;
                tics[i].left = new Unit(p * v2Size.x - tics[i].v2Size.x * 0.5f);
            }
        }

        protected override void SetFromFinger(float p)
        {
            // Rounds to the nearest step: with 5 steps, p = 0.6 gives 0.6 * 4 = 2.4, so step 2.
            int v = Mathf.RoundToInt(p * (variantsCount - 1));
            if (v == _value)
                return;
            value = v;
            if (onChange != null)
                onChange(this, _value);
            DispatchEvent(EventType.change);
        }
    }
}
