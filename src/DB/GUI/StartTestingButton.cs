/*
 * A debug button that samples the prize roll. Each tap feeds 10000 random integers in [-99999,
 * 99999) to a fresh ChancePrize. It then logs each rouletteChanceList entry as a "value - key"
 * line, sorted by value from largest to smallest.
 */
using System;
using System.Linq;

using DB.GUI.Roulette;

using LanteTra;
using LanteTra.UI;

using UnityEngine;

using Rect = LanteTra.UI.Rect;


// using Coroutine = LanteTra.Coroutine; (no such type in this version)

using Random = UnityEngine.Random;

using Localization = LanteTra.Localization;

namespace DB.GUI {
	public class StartTestingButton : ButtonShared
	{
		public StartTestingButton(): base ( string.Empty, TapAction, TextureSprite.roundBig ) {
			Style("center:0px;middle:0px;width:0.4289sh;height:0.1160sh;z-index:100;");
			label.SetFontSize( new Unit( 0.0568f, SUnit.screenHeight ) ).Style( "top:0.0251sh;center:0px;" );
			SetCustomText();
		}

		private static void TapAction ()
		{
			var prizes = new ChancePrize();
			// A new ChancePrize per tap means results from earlier taps are never mixed in.
			for ( int i = 0; i < 10000; i++ ) {
				prizes.Check( Random.Range( -99999, 99999 ) );
			}

			var list = new System.Collections.Generic.List<string>();

			var mas = "";

			foreach ( var pair in prizes.rouletteChanceList.OrderByDescending( pair => pair.Value ) ) {
				list.Add( string.Format( "{0} - {1}", pair.Value, pair.Key ) );
				mas += string.Format( "{0} - {1}\n", pair.Value, pair.Key );
			} 

			Debug.Log( mas ); 
		}

		public void SetCustomText() {
			// Uses a fixed literal instead of a Localization key, unlike the other buttons.
			label.SetText( "Тестирование");
		}
	}
}
