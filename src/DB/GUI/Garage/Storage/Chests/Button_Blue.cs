/*
 * A blue rounded button built on ButtonShared, with a label font and a button size both given in
 * screen-height units.
 */
using System;
using LanteTra.UI.Animations;
using UnityEngine;

namespace DB.GUI.Garage.Storage.Chests {
	public class Button_Blue : ButtonShared {
		public Button_Blue( string title, Action tapAction ) : base( title, tapAction,
			TextureSprite.roundBig_Blue ) {
			label.SetFontSize( new LanteTra.UI.Unit( 0.058f, LanteTra.UI.SUnit.screenHeight ) ).Style("top:0.0185sh;height:0.1sh;"); 
			Style("width:0.58sh;height:0.11sh;");
		}
	}
}
