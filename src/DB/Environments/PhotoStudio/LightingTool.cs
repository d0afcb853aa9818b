/*
 * A panel with only a light-intensity slider between moon and sun icons. It maps slider values
 * 0..255 onto a light-probe multiplier from 0.05 to 1.5 in the studio environment. It holds a car
 * directly, not a studio binding.
 */
using UnityEngine;
using LanteTra.UI;
using DB.Cars;

namespace DB.Environments.PhotoStudio
{
	public class LightingTool : Tool
	{
		private readonly DB.Cars.Car targetCar;
		private readonly StudioEnvironment photoEnvironmet;
		private ReflectionThumb[] thumbs;
		private const float minLight = 0.05f;
		private const float maxLight = 1.5f;
		private ReflectionThumb activeThumb;
		
		public LightingTool(DB.Cars.Car car, StudioEnvironment photoEnvironmet)
		{
			this.targetCar = car;
			this.photoEnvironmet = photoEnvironmet;
		}

		protected override void BaseInit()
		{
			base.BaseInit();
			// Shorter than EnvironmentTool's 0.23sh, because this panel has no row of thumbs below
			// the slider.
			this.Style("height:0.15sh;width:0.9sh;bottom:0.20sh;center:0px;");
		}

		protected override void CreateContent()
		{
			base.CreateContent();
			Atlas atlas = LanteTra.UI.Atlas.Get("photoStudio");

			GradientSlider lightSlider = new GradientSlider().AppendTo(this) as GradientSlider;
			lightSlider.SetColors(new Color(0.9f, 0.9f, 0.8f), new Color(0.3f, 0.3f, 0.4f));
			// Set before subscribing, so the start value of 225 does not change the lighting.
			lightSlider.currentValue = 225;
			lightSlider.onChanged += LightIntensChanged;
			lightSlider.Style("center:0px;top:0.056sh;");

			Element darkImage = new TexturedRect()
				.SetSprite(atlas["icon.moon"])
				.Style("left:0.05sh;middle:0px;")
				.AppendTo(this);

			Element brightImage = new TexturedRect()
				.SetSprite(atlas["icon.sun"])
				.Style("right:0.05sh;middle:0px;")
				.AppendTo(this);
		}

		void LightIntensChanged(int value)
		{
			// Same mapping as EnvironmentTool. For example, 0 gives 0.05 and 255 gives 1.5.
			float factor = (float)value/(float)(255);
			photoEnvironmet.ModifyLighprobes(Mathf.Lerp(minLight, maxLight, factor));
		}

		void SetActiveCubemap(ReflectionThumb thumb)
		{
			if(activeThumb!=null)
				activeThumb.Deactivate();

			activeThumb = thumb;
			thumb.Activate();

			targetCar.SetReflection(thumb.cubemap, false);
		}
	}
}
