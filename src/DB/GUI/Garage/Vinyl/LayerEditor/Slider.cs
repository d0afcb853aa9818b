/*
 * Provides vertical sliders. The abstract Slider handles touch input and handle placement for an
 * integer value from 0 to maxValue, and subclasses supply the track art. Dragging after a finger
 * down maps the touch height on the track to currentValue, whose setter raises onChanged. Handle
 * layout waits until Update through the needUpdateSlider flag. GradientSlider uses 0..255 with two
 * tintable layers, and HueSlider uses 0..359 over a hue track.
 */
using System;
using LanteTra.UI;
using DB.Spheres.Slides;
using UnityEngine;
using DB.Environments;

namespace DB.GUI.Garage.Vinyl.LayerEditor
{
    /// <summary>
	/// Ползунок
	/// </summary>
	public abstract class Slider : LanteTra.UI.Rect
    {
        protected readonly Atlas atlas;

        protected StretchVertical border;
        protected StretchVertical background;

        Element sliderHilder;

        /// <summary>
        /// Set whenever the value or range changes. Update then places the handle once and clears
        /// the flag.
        /// </summary>
        bool needUpdateSlider;

        public Slider()
        {
            Style("width:0.0894sh;height:0.6197sh;")
                .SetName("Slider");           
            atlas = Atlas.Get("vinyls");
            // These virtual calls run the subclass overrides before the subclass constructor body,
            // so maxValue is only assigned after they finish.
            CreateBackground();
            CreateSlider();

            OnFingerDown(FingerTap);
            needUpdateSlider = true;
        }


        public event Action<int> onChanged;

        int _maxValue;
        public int maxValue
        {
            get { return _maxValue; }
            set {
                _maxValue = value;
                needUpdateSlider = true;
            }
        }
        int _currentValue;
        public int currentValue
        {
            get { return _currentValue; }
            set
            {
                _currentValue = value;
                needUpdateSlider = true;
                // Raised on every assignment, even when the value is unchanged or set from code,
                // so set initial values before subscribing.
                if(onChanged != null) onChanged(value);
            }
        }

        /// <summary>
        /// On finger down, records the track span once and follows the touch: the top end maps to
        /// maxValue and the bottom end to 0. Example: with maxValue 255, a touch a quarter of the
        /// way down gives (int)(255*0.75+0.5)=191.
        /// </summary>
        void FingerTap(Element sender, LanteTra.UI.Event evnt)
        {
            FingerTouchState state = evnt.touchState;
            float ScreenHeight = LanteTra.UI.GUI.screenHeight;
            float margin = (0.0026f) * ScreenHeight;

            float length = v2Size.y - (margin * 2);
            float begin = v2Position.y + margin;
            state.onUpdate += ts =>
            {
                float proportion = (ts.position.y - begin) / length;
                // Clamp so that dragging past either end pins the value at 0 or maxValue.
                if(proportion < 0) proportion = 0;
                else if(proportion > 1) proportion = 1;

                currentValue = (int)(maxValue * (1 - proportion) + 0.5f);
            };
        }

        /// <summary>
        /// Expects the subclass override to have created background first, then adds the border on
        /// top of it.
        /// </summary>
        protected virtual void CreateBackground()
        {
            background.SetName("Background");
			border = new StretchVertical(new ScreenHeight(0.0105f))
				.SetSprite(atlas["tools.slider.border"], 8)
				.Style("width:100%;height:100%;z-index:10;")
				.AppendTo(background) as StretchVertical;
        }
		protected virtual void CreateSlider()
		{
            sliderHilder = new LanteTra.UI.Rect()
                .Style("center:0px;z-index:13;")
                .AppendTo(background)
                .SetOuter(true)
                .SetName("CapHolder");

            Element capHolder = new TexturedRect()
                .SetSprite(atlas["tools.slider.handle.back"], SpriteSetMode.textureAndSize)
                .Style("center:0px;middle:0px;")
                .SetOuter(LanteTra.UI.GUI.active.rootNode)
                .AppendTo(sliderHilder);
		}

		/// <summary>
		/// Places the handle holder at the margin plus the unfilled share of the track, matching
		/// the mapping in FingerTap, so maxValue sits at the top margin.
		/// </summary>
		protected virtual void UpdateHandler()
        {
            needUpdateSlider = false;

            float ScreenHeight = LanteTra.UI.GUI.screenHeight;
            float margin = (0.0026f) * ScreenHeight;

            float length = v2Size.y - (margin * 2);
            float proportion = ((float)_currentValue / (float)_maxValue);

            sliderHilder.top = new Unit(margin + length * (1 - proportion));
        }

        /// <summary>
        /// The handle is repositioned here rather than in the setters, at most once per Update
        /// however many changes arrived.
        /// </summary>
        public override void Update()
        {
            base.Update();
            if(needUpdateSlider) UpdateHandler();
        }
    }

    /// <summary>
    /// Слайдер с градиентом
    /// </summary>
    public class GradientSlider : Slider
    {
		StretchVertical overlay;

        public GradientSlider() : base()
        {
            // Set after the base constructor, which has already run CreateBackground and
            // CreateSlider.
            maxValue = 255;
        }

        protected override void CreateBackground()
        {
            // Background and overlay are created before calling the base, which needs background
            // to exist.
            background = new StretchVertical(new ScreenHeight(0.0105f))
                .SetSprite(atlas["tools.slider.back"], 8)
                .Style("height:100%;center:0px;")
                .AppendTo(this) as StretchVertical;

            overlay = new StretchVertical(new ScreenHeight(0.0105f))
                .SetSprite(atlas["tools.slider.overlay"], 8)
                .Style("width:100%;height:100%;z-index:2;")
                .AppendTo(background) as StretchVertical;

            base.CreateBackground();
        }

        /// <summary>
        /// baseColor tints the track, and overColor tints the overlay layered above it.
        /// </summary>
        public void SetColors(Color baseColor, Color overColor)
        {
			background.color = baseColor;
			overlay.color = overColor;
        }
    }

    public class HueSlider : Slider
    {
        public HueSlider() : base()
        {
            // A range of 0..359 matches whole hue degrees.
            maxValue = 359;
        }

        protected override void CreateBackground()
        {
            background = new StretchVertical(new ScreenHeight(0.0105f))
                .SetSprite(atlas["tools.slider.back.hue"], 8)
                .Style("height:100%;center:0px;")
                .AppendTo(this) as StretchVertical;

            base.CreateBackground();
        }
    }
}
