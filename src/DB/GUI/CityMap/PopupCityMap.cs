/*
 * Defines two race-start buttons on the blue round big texture, placed at the same spot by the
 * same style string. BeginRaceUnavailable is disabled as soon as it is built. BeginRaceButton adds
 * a fuel icon and a fuel count, which darken and lighten together with the highlight.
 */
using UnityEngine;
using LanteTra.Common;
using LanteTra.DataProcess;
using LanteTra.GameWorlds;
using LanteTra.UI;
using System;
using LanteTra.UI.Animations;
using LanteTra.UI.Controls;
using Facebook.Unity;

// using DB.Shop; (no such namespace in this version)
using Color = LanteTra.UI.Animations.Color;
using Font = LanteTra.UI.Font;

namespace DB.GUI.CityMap
{
	public class BeginRaceUnavailable : ButtonShared
	{
		public BeginRaceUnavailable ( string title, Int32 fuelCount, Action tapAction )
			: base( title, tapAction, TextureSprite.roundBig_Blue )
		{
			

		// A non-null title is needed here, because ButtonShared creates the label only for a
		// non-null title.
		label.SetFontSize(new Unit(0.055f, SUnit.screenHeight)).Style("top:0.017sh;width:0.36sh;");
		style = "width:0.46sh;height:0.11sh;bottom:0.013sh;right:0.09sh;z-index:20;";

            // Disabling after the font and style are set lets Disable grey the finished label and
            // stop events.
            Disable(true);
		}
	}
    
	
	public class BeginRaceButton : ButtonShared
    {
        TexturedRect fuelIcon;
        Label fuelLabel;

        public BeginRaceButton(string title, Int32 fuelCount, Action tapAction)
            : base(title, tapAction, TextureSprite.roundBig_Blue)
        {

            label.SetFontSize(new Unit(0.055f, SUnit.screenHeight)).Style("top:0.017sh;width:0.36sh;");

            style = "width:0.46sh;height:0.11sh;bottom:0.013sh;right:0.09sh;z-index:20;";

            // fuelLabel already exists here, because the base constructor called
            // CreateAdditionContent before this body runs.
            fuelLabel.SetText(fuelCount.ToString(), false);
        }

        protected override void CreateAdditionContent()
        {
            fuelIcon = new TexturedRect().
                SetSprite(Atlas.Get("shared")["icon.fuel.32"], SpriteSetMode.textureAndSize).
                Style("right:0.0815sh;top:0.0328sh;z-index:5;")
                .AppendTo(this) as TexturedRect;

            fuelLabel = new Label(new Unit(0.06F, SUnit.screenHeight), Font.TextAlign.left, Font.TextVAlign.top).
                SDF_SetThreshold(0.05f, 0.5f).
                Style("width:0.05sh;right:0.012sh;top:0.0145sh;z-index:5;").
                AppendTo(this) as Label;
        }

        /// <summary>
        /// Adds the fuel icon and count to the base highlight fade, with the same 0.07 s colour
        /// timing.
        /// </summary>
        protected override void HiglightOn()
        {
			base.HiglightOn();
			
			fuelIcon.StopAnimation(false).Animate(0.07f, new KeyFrame[] { new Color( UnityEngine.Color.black ) });
			fuelLabel.StopAnimation(false).Animate(0.07f, new KeyFrame[] { new Color( UnityEngine.Color.black ) });
		}

		protected override void HiglightOff()
		{
			base.HiglightOff();
			
			fuelIcon.StopAnimation(false).Animate(0.07f, new KeyFrame[] { new Color( UnityEngine.Color.white ) });
			fuelLabel.StopAnimation(false).Animate(0.07f, new KeyFrame[] { new Color( UnityEngine.Color.white ) });
		}
    }
}
