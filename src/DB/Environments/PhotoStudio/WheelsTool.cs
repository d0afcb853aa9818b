/*
 * A panel with a steering slider and two buttons for the car's wheels. The slider sets the steer
 * angle from slider values 0..255 centered on 127. The buttons set one blur override value on
 * every suspension visual, 2 for blur and 0 for sharp.
 */
using UnityEngine;
using LanteTra.UI;
using DB.Cars;

namespace DB.Environments.PhotoStudio
{
	public class WheelsTool : Tool
	{
		private readonly StudioCarBinding targetCar;
		/// <summary>
		/// The steer angle range is ±angleLimit around the slider center.
		/// </summary>
		private const float angleLimit = 1f;

		public WheelsTool(StudioCarBinding car)
		{
			this.targetCar = car;
		}

		protected override void BaseInit()
		{
			base.BaseInit();
			this.Style("height:0.18sh;width:1.05sh;bottom:0.20sh;center:0px;");
		}

		protected override void CreateContent()
		{
			base.CreateContent();

			GradientSlider lightSlider = new GradientSlider().AppendTo(this) as GradientSlider;
			lightSlider.SetColors(new Color(0.2f, 0.2f, 0.2f), new Color(0.2f, 0.2f, 0.2f));
			// Set before subscribing, so the wheels are not steered at creation.
			lightSlider.currentValue = 127;
			lightSlider.onChanged += LightIntensChanged;
			lightSlider.Style("left:0.05sh;top:0.07sh;");

			Element blurButton = new TexturedRect()
				.SetSprite(atlas["tools.button.wheel.blur"])
				.Style("right:0.04sh;middle:0.0sh;")
				.AppendTo(this);

			Element sharpButton = new TexturedRect()
				.SetSprite(atlas["tools.button.wheel.sharp"])
				.Style("right:0.205sh;middle:0.0sh;")
				.AppendTo(this);

			blurButton.onTap += (s, e)=>{ BlurWheels(); };
			sharpButton.onTap += (s, e)=>{ SharpWheels(); };
		}

		void LightIntensChanged(int value)
		{
			// For example, 0 gives -1, 127 gives 0, 254 gives 1 and 255 gives about 1.008.
			float factor = ((float)value-127)/(127f);
			targetCar.car.physic.control.steerAngle = factor*angleLimit;
		}

		void BlurWheels()
		{
			// The same override is applied to each suspension visual of the car, so all wheels
			// change together.
			foreach (SuspensionVisual visual in targetCar.car.suspension)
			{
				visual.OverrideBlurValue(2);
			}
		}

		void SharpWheels()
		{
			foreach (SuspensionVisual visual in targetCar.car.suspension)
			{
				visual.OverrideBlurValue(0);
			}
		}
	}
}
