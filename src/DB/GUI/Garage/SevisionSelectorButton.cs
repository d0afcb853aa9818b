/*
 * Shared round button sized 0.4 × 0.1276 screen heights, with a full-width label in a
 * 0.05-screen-height font.
 */
using UnityEngine;
using LanteTra.UI;
using DB;
using DB.GUI;

namespace DB.GUI.Garage
{
	public class SevisionSelectorButton : ButtonShared
	{
		public SevisionSelectorButton(string title, System.Action action) : base(title, action, TextureSprite.roundBig) 
		{
			height = new Unit(0.1276f, SUnit.screenHeight);

			width = new Unit(0.4f, SUnit.screenHeight);

			label.Style("width:100%;top:0.03sh;");
			label.SetFontSize(new Unit(0.05f, SUnit.screenHeight));
		}

	}
}
