/*
 * Builds a large round button that runs the action passed in when tapped and labels itself from
 * the localized "roulette.getPrize" string.
 */
using System;
using LanteTra;
using LanteTra.UI;

namespace DB.GUI {
	public class ContinueButton : ButtonShared {
		public ContinueButton( Action tapAction ) : base( string.Empty, tapAction, TextureSprite.roundBig ) {
			Style( "width:0.4289sh;height:0.1160sh;" );
			label.SetFontSize( new Unit( 0.0568f, SUnit.screenHeight ) ).Style( "top:0.0251sh;center:0px;" );
			SetCustomText();
		}

		/// <summary>
		/// Reads the localized string again, so calling this later refreshes the label text.
		/// </summary>
		public void SetCustomText() {
			label.SetText( Localization.GetString( "roulette.getPrize" ) );
		}
	}
}
