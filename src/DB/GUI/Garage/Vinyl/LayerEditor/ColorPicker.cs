/*
 * Shows a popup HSV colour editor with three vertical sliders for hue, brightness and saturation,
 * starting from a given Color32. The RGB input is converted to HSV once. Each slider edits one HSV
 * component, and every change converts back to RGB, retints the brightness and saturation tracks
 * and raises onColorChanged with the new Color32. The popup closes on a tap outside it or on the
 * garage escape action. Remove detaches the root tap handler and pops the escape entry pushed in
 * the constructor.
 */
using System;
using LanteTra.UI;
using UnityEngine;
using DB.Environments;

namespace DB.GUI.Garage.Vinyl.LayerEditor
{
	/// <summary>
	/// Цветовая палитра
	/// </summary>
    public class ColorPicker : LanteTra.UI.Rect
    {
        /// <summary>
        /// Last colour sent to listeners. It is rebuilt from hsvColor on each slider change, which
        /// rounds every channel to a byte.
        /// </summary>
        UnityEngine.Color32 color32;
        /// <summary>
        /// Working colour: hue in degrees (-1 for greys), with saturation and lightnes (the value
        /// channel) in 0..1.
        /// </summary>
        HSVColor hsvColor;

        readonly Atlas atlas;

        HueSlider hueSlider; 
        GradientSlider brgSlider;
        GradientSlider satSlider;

        /// <summary>
        /// Root node held so that Remove detaches the handler from the same node it was attached
        /// to.
        /// </summary>
        Element currentRoot;

        public ColorPicker(Color32 color32)
        {
            this.color32 = color32;
            // The implicit Color32 to Color conversion gives the 0..1 channels that RGB2HSV
            // expects.
            hsvColor = RGB2HSV(color32);

            Style("width:0.4407sh;height:0.7434sh;left:0px;top:0.0852sh;top:0.0855sh;z-index:150;");

            atlas = Atlas.Get("vinyls");
            CreateSliders();
            UpdateSlidersColor();

            currentRoot = LanteTra.UI.GUI.active.rootNode;

            // PicketFingerDown stops taps on the picker itself, so only taps outside reach
            // RootFingerDown and close it.
            OnFingerDown(PicketFingerDown);
            currentRoot.OnFingerDown(RootFingerDown);


            // Escape closes the picker, and Remove pops this entry again.
            OwnerGarage.current.PushEscapeAction(()=>
            {
                Remove();
                return false;
            });
        }

        /// <summary>
        /// Raised after each slider change with the rebuilt colour. It is not raised for the
        /// starting values.
        /// </summary>
        public event Action<UnityEngine.Color32> onColorChanged;

        void PicketFingerDown(Element s, LanteTra.UI.Event evnt)
        {
            evnt.StopPropagation();
        }

        void RootFingerDown(Element s, LanteTra.UI.Event evnt)
        {
            Remove();
        }

        void CreateSliders()
        {
            Element holder = new Panel(new ScreenHeight(0.0157f))
                .SetSprite(atlas["tools.colorpicker.holder.back"], 12)
                .Style("width:0.2947sh;height:0.6526sh;left:0.1421sh;")
                .AppendTo(this);

            hueSlider = new HueSlider()
                .Style("center:-0.093sh;middle:0px;")
                .AppendTo(holder) as HueSlider;

            brgSlider = new GradientSlider()
                .Style("center:0.000sh;middle:0px;")
                .AppendTo(holder) as GradientSlider;

            satSlider = new GradientSlider()
                .Style("center:0.093sh;middle:0px;")
                .AppendTo(holder) as GradientSlider;

            // Initial positions are set before the onChanged handlers are attached, because the
            // currentValue setter raises onChanged. Example: lightnes 0.5 gives
            // (int)(127.5+0.5)=128, and a grey hue of -1 gives (int)(-0.5)=0.
            hueSlider.currentValue = (int)(hsvColor.hue + 0.5f);
            brgSlider.currentValue = (int)(hsvColor.lightnes * 255 + 0.5f);
            satSlider.currentValue = (int)(hsvColor.saturation * 255 + 0.5f);

            // Each handler writes one HSV component and recomputes the colour. Brightness and
            // saturation are scaled from 0..255 to 0..1.
            hueSlider.onChanged += (int i) => { hsvColor.hue = i; SlidersChanged(); };
            brgSlider.onChanged += (int i) => { hsvColor.lightnes = i / 255f; SlidersChanged(); };
            satSlider.onChanged += (int i) => { hsvColor.saturation = i / 255f; SlidersChanged(); };
        }

        /// <summary>
        /// Tints each gradient track with its two end colours at the current hue: brightness at
        /// value 1 and 0, saturation at 1 and 0, keeping the other components unchanged.
        /// </summary>
        void UpdateSlidersColor()
        {
            HSVColor tmp = hsvColor;

            tmp.lightnes = 1;
            Color c1 = HSV2RGB(tmp);
            tmp.lightnes = 0;
            Color c2 = HSV2RGB(tmp);
            brgSlider.SetColors(c1, c2);

            // Reset the copy so the brightness edit above does not leak into the saturation end
            // colours.
            tmp = hsvColor;
            tmp.saturation = 1;
            Color s1 = HSV2RGB(tmp);
            tmp.saturation = 0;
            Color s2 = HSV2RGB(tmp);
            satSlider.SetColors(s1, s2);
        }

        void SlidersChanged()
        {
            Color color = HSV2RGB(hsvColor);
            // The implicit Color to Color32 conversion quantises each channel to a byte.
            color32 = color;
            UpdateSlidersColor();

            if (onColorChanged != null) onColorChanged(color32);
        }

        /// <summary>
        /// Detach the outside-tap handler and drop the escape entry, so neither of them calls
        /// Remove again on a removed picker.
        /// </summary>
        public override void Remove()
        {
            base.Remove();
            currentRoot.OnFingerDown_Remove(RootFingerDown);
            OwnerGarage.current.PopEscapeAction();
        }

        /// <summary>
        /// Max/min RGB to HSV: value is the largest channel, saturation is delta/max, and hue
        /// depends on which channel is largest. Example: (1, 0.5, 0) gives v=1, s=1,
        /// h=(0.5-0)/1*60=30 degrees.
        /// </summary>
        static HSVColor RGB2HSV(Color src)
        {
            float max, min, delta;
            float r, g, b;
            float h, s, v;

            r = src.r; g = src.g; b = src.b;
            min = Mathf.Min(Mathf.Min(r, g), b);
            max = Mathf.Max(Mathf.Max(r, g), b);
            delta = max - min;
            v = max;


            // Black returns early with saturation 0 and hue -1, which avoids dividing by a zero
            // max.
            if (!Mathf.Approximately(max, 0))
            {
                s = delta / max;
            }
            else
            {
                /* r = g = b = 0    // s = 0, v is undefined */
                s = 0;
                h = -1;
                return new HSVColor { hue = h, saturation = s, lightnes = v };
            }

            // Grey has no hue and is marked -1, which also avoids dividing by a zero delta.
            if (Mathf.Approximately(min, max)) //r == g == b
            {
                v = max;
                s = 0;
                h = -1;
                return new HSVColor { hue = h, saturation = s, lightnes = v };
            }
            else if (r == max)
            {
                h = (g - b) / delta;        // between yellow & magenta
            }
            else if (g == max)
            {
                h = 2 + (b - r) / delta;    // between cyan & yellow
            }
            else h = 4 + (r - g) / delta;  // between magenta & cyan
            h *= 60.0f;                         // degrees
            // Red-dominant colours with b greater than g give a negative sector, so shift the
            // result into 0..360.
            if (h < 0)
                h += 360;
            return new HSVColor { hue = h, saturation = s, lightnes = v }; ;
        }
        /// <summary>
        /// Sector conversion: hue/60 picks one of six sectors, f is the position inside that
        /// sector, and p, q and t are the falling and rising channels. Example: hue 120, s=1, v=1
        /// gives sector 2, f=0, p=0, t=0, so the result is (0,1,0).
        /// </summary>
        static Color HSV2RGB(HSVColor src)
        {
            // One wrap turns the grey marker -1 into 359. With saturation 0, p, q and t all equal
            // the value, so the hue has no effect.
            if(src.hue < 0) src.hue += 360;
            else if(src.hue > 360) src.hue -= 360;

            // H is given on [0->6] or -1. S and V are given on [0->1]. RGB is given on [0->1].
            float r, g, b, f, p, q, t;
            Color color;
            int hue;
            src.hue /= 60.0f;
            
            // Truncation picks the sector, and f is the fractional part in 0..1.
            hue = (int)src.hue;
            f = src.hue - hue;
            p = src.lightnes * (1 - src.saturation);
            q = src.lightnes * (1 - (f * src.saturation) );
            t = src.lightnes * (1 - ((1 - f) * src.saturation) );

            switch (hue)
            {
                case 0:
                    r = src.lightnes;
                    g = t;
                    b = p;
                    break;
                case 1:
                    r = q;
                    g = src.lightnes;
                    b = p;
                    break;
                case 2:
                    r = p;
                    g = src.lightnes;
                    b = t;
                    break;
                case 3:
                    r = p;
                    g = q;
                    b = src.lightnes;
                    break;
                case 4:
                    r = t;
                    g = p;
                    b = src.lightnes;
                    break;
                // Sector 5, and any larger sector such as one reached by hue exactly 360.
                default:		// case 5:
                    r = src.lightnes;
                    g = p;
                    b = q;
                    break;
            }
            return new Color(r, g, b);
        }

        /// <summary>
        /// Mutable value type, so copies like tmp in UpdateSlidersColor can be edited without
        /// touching hsvColor.
        /// </summary>
        struct HSVColor
        {
            public float hue;
            public float saturation;
            public float lightnes;
        }
    }
}
