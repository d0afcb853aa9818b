/*
 * A variant of the blue button that adds an icon at its right edge and tints that icon along with
 * the button's highlight, to black when highlighted and to white when not, each over 0.07 seconds.
 */
using System;
using LanteTra.UI;
using LanteTra.UI.Animations;
using UnityEngine;

namespace DB.GUI.Garage.Storage.Chests {
	public class Button_Blue_ADW : ButtonShared {
		TexturedRect iconADW;
		public Button_Blue_ADW( string title, Action tapAction ) : base( title, tapAction,
			TextureSprite.roundBig_Blue ) {
			// The label is shifted 0.03sh left, moving the text away from the icon that sits
			// 0.03sh in from the right edge.
			label.SetFontSize( new LanteTra.UI.Unit( 0.058f, LanteTra.UI.SUnit.screenHeight ) ).Style("top:0.0185sh;height:0.1sh;left:-0.03sh;"); 
			Style("width:0.58sh;height:0.11sh;");
		}
		
		protected override void CreateAdditionContent() {
			base.CreateAdditionContent();
			iconADW = new TexturedRect().SetSprite( Atlas.Get( "shared" )[ "adv.video" ] ).Style("middle:0px;right:0.03sh;z-index:5;").AppendTo(this) as TexturedRect;
		}
		
		protected override void HiglightOn() {
			base.HiglightOn();
			// StopAnimation runs first so that a tint still in progress does not run alongside the
			// new one.
			iconADW.StopAnimation( false ).Animate( 0.07f, new KeyFrame[] { new LanteTra.UI.Animations.Color( UnityEngine.Color.black ) } );
		}
		
		protected override void HiglightOff() {
			base.HiglightOff();
			iconADW.StopAnimation( false ).Animate( 0.07f, new KeyFrame[] { new LanteTra.UI.Animations.Color( UnityEngine.Color.white ) } );
		}
	}
}
