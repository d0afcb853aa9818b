/*
 * Quit button for the side menu that saves progress immediately and then closes the application.
 */
using LanteTra;
using LanteTra.UI;
using DB.GUI;
using DB.Progress;
using DB.Sound;
using UnityEngine;

namespace DB.GUI.Garage.Burger
{
	public class CloseButton : ButtonShared
	{
		public CloseButton() : base(string.Empty, TapAction, TextureSprite.roundBig)
		{
			SetLabelText(Localization.GetString("garage.burger.quit"));
			style = "width:0.3618sh;height:0.1052sh;";
			label.SetFontSize(new Unit(0.05f, SUnit.screenHeight)).style = "top:0.017sh;";
		}

		static void TapAction()
		{
			GameProgress.ImmediatelySave();
			LanteTra.Application.Close();
		}
	}
}
