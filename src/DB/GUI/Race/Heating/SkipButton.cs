/*
 * Bottom-right round blue button with a localized caption whose press calls Skip on the tire
 * heating state it was given.
 */
using UnityEngine;
using LanteTra;
using LanteTra.UI;
using DB.Physic.Car;

namespace DB.GUI.Race.Heating
{
	public class SkipButton : ButtonShared
	{
		public SkipButton(Physic.Car.TireHeating heatState) : base(LanteTra.Localization.GetString("race.heating.skipButton"), heatState.Skip, TextureSprite.roundBig_Blue)
		{
			label.SetFontSize(new Unit(0.055f, SUnit.screenHeight)).Style("top:0.024sh;");

			AppendToRoot()
				.Style("right:0.02sh;bottom:0.02sh;z-index:50;width:0.5sh;height:0.12sh;");
		}
	}
}
