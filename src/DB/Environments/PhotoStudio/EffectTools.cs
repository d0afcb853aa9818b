/*
 * A tool panel with three buttons that switch the car's headlights, nitro effect and burnout on or
 * off. Each tap reads the current state and flips it.
 */
using LanteTra.UI;
using DB.Cars;
using DB.Cars.Effects;

namespace DB.Environments.PhotoStudio
{

	public class EffectTools : Tool
	{
		private readonly StudioCarBinding targetCar;

		public EffectTools(StudioCarBinding car)
		{
			this.targetCar = car;
		}
		
		protected override void BaseInit()
		{
			base.BaseInit();
			this.Style("height:0.18sh;width:0.55sh;bottom:0.20sh;center:0px;");
		}
	
		protected override void CreateContent()
		{
			base.CreateContent();

			Atlas atlas = Atlas.Get("photoStudio");

			// Create light button
			var lightButton = new TexturedRect()
				.SetSprite(atlas["tools.button.effect.light"])
				.Style("left:0.04sh;middle:0px;")
				.AppendTo(this);
			// The lambdas throw away the tap's sender and event, because the toggle methods need
			// only the stored car binding.
			lightButton.onTap += (s, e)=>{ ToggleLights(); };

			// Create nitro button
			var nitroButton = new TexturedRect()
				.SetSprite(atlas["tools.button.effect.nitro"])
				.Style("center:0.sh;middle:0px;")
				.AppendTo(this);
			nitroButton.onTap += (s, e)=>{ ToggleNitro(); };
			
			// Create burnout button
			var burnoutBTN = new TexturedRect()
				.SetSprite(atlas["tools.button.effect.burnout"])
				.Style("right:0.04sh;middle:0px;")
				.AppendTo(this);
			burnoutBTN.onTap += (s, e)=>{ ToggleBurn(); };
		}

		void ToggleLights()
		{
			targetCar.car.ToggleLights();
		}

		void ToggleNitro()
		{
			Engine_Nitro nitro = targetCar.car.effectSystem.nitro;

			// The nitro state is read from the effect itself, so a nitro started elsewhere is
			// stopped by the next tap.
			if(nitro.isEnabled)
				nitro.Stop();
			else
				nitro.Play();
		}

		void ToggleBurn()
		{
			// The studio is reached through the stacked tab, so SetTab must have been called
			// before the button is tapped.
			Studio s = stackedTab.ownerMenu.toolkit.studio;

			// A burnout needs the studio's environment, and removing one does not.
			if(targetCar.burnoutEnabled)
				targetCar.RemoveBurnout();
			else
				targetCar.CreateBurnout(s.environment);
		}
	}
}
