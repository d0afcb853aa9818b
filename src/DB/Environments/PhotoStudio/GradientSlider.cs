/*
 * A Slider whose track is a tintable background strip with a tintable overlay strip above it. Its
 * range is 0..255.
 */
using UnityEngine;
using LanteTra.UI;

namespace DB.Environments.PhotoStudio
{
	public class GradientSlider : Slider
	{
		private StretchHorizontal overlay;

		public GradientSlider() : base()
		{
			// Runs after the base constructor, which has already built the track and handle.
			this.maxValue = 255;
		}

		protected override void CreateBackground()
		{
			// The background must be assigned before base.CreateBackground runs, because that
			// method names it and attaches the border to it.
			this.background = new StretchHorizontal(new ScreenHeight(0.0105f))
				.SetSprite(atlas["tools.slider.back"], new Unit(8))
				.Style("width:100%;center:0px;")
				.AppendTo(this) as StretchHorizontal;

			// The overlay is a child of the background, so it follows the background's layout,
			// drawn at z-index 2.
			this.overlay = new StretchHorizontal(new ScreenHeight(0.0105f))
				.SetSprite(atlas["tools.slider.overlay"], new Unit(8))
				.Style("width:100%;height:100%;z-index:2;")
				.AppendTo(background) as StretchHorizontal;

			base.CreateBackground();
		}

		public void SetColors(Color baseColor, Color overColor)
		{
			this.background.color = baseColor;
			this.overlay.color = overColor;
		}
	}
}
