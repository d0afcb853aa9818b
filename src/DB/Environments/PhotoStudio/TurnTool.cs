/*
 * A panel with two sliders that turn the car through an AnimatedTorque modifier on its physics.
 * Slider values 0..255 are centered on 127 and scaled to torque multipliers, about ±1.3 on x and
 * ±1.1 on y. Both sliders write into one shared vector, and the whole vector is sent on each
 * change.
 */
using UnityEngine;
using LanteTra.UI;
using DB.Cars;
using DB.Physic.Car.Modificators;

namespace DB.Environments.PhotoStudio
{
	public class TurnTool : Tool
	{
		private readonly StudioCarBinding targetCar;
		private AnimatedTorque torqueModificator;
		private Vector2 torque;

		public TurnTool(StudioCarBinding car)
		{
			this.targetCar = car;

			// Reuses an existing modifier so opening the tool again does not add a second one.
			torqueModificator = car.car.physic.GetModificator<AnimatedTorque>();

			if(torqueModificator == null)
			{
				torqueModificator = new AnimatedTorque();
				car.car.physic.AddModificator(torqueModificator);
			}

			this.torque = new Vector2(0f, 0f);
		}

		protected override void BaseInit()
		{
			base.BaseInit();
			this.Style("height:0.18sh;width:1.20sh;bottom:0.20sh;center:0px;");
		}

		protected override void CreateContent()
		{
			base.CreateContent();

			Atlas atlas = Atlas.Get("photoStudio");

			GradientSlider x = new GradientSlider().AppendTo(this) as GradientSlider;
			x.SetColors(new Color(0.2f, 0.2f, 0.2f), new Color(0.2f, 0.2f, 0.2f));
			// Set before subscribing, so the neutral start of 127 sends no torque.
			x.currentValue = 127;
			x.onChanged += TurnXChanged;
			x.Style("left:0.05sh;top:0.07sh;width:0.5sh");

			GradientSlider y = new GradientSlider().AppendTo(this) as GradientSlider;
			y.SetColors(new Color(0.2f, 0.2f, 0.2f), new Color(0.2f, 0.2f, 0.2f));
			y.currentValue = 127;
			y.onChanged += TurnZChanged;
			y.Style("right:0.05sh;top:0.07sh;width:0.5sh");
		}

		void TurnXChanged(int value)
		{
			// For example, 0 gives -1.3, 127 gives 0 and 255 gives (128/127)*1.3 ≈ 1.31.
			torque.x = ((float)(value-127)/127f)*1.3f;
			torqueModificator.SetTorqueMultiply(torque);
		}

		void TurnZChanged(int value)
		{
			// The slider is named for z, but its value is stored in the vector's y component,
			// scaled by 1.1.
			torque.y = ((float)(value-127)/127f)*1.1f;
			torqueModificator.SetTorqueMultiply(torque);
		}
	}
}
