/*
 * Builds one row of a chest contents list, made of an icon, a localized description and a count
 * label. The constructor appends the row to the given parent and uses the index to choose the
 * sprite and the text. Indices 0 to 5 each have a case, and any other index sets neither. SetCount
 * then shows the count, or greys the row out when max is zero.
 */
using LanteTra;
using LanteTra.UI;
using UnityEngine;

namespace DB.GUI.Garage.Storage.Chests{
	public class ContantHolder : LanteTra.UI.Rect {
		Label label;
		Label descLabel;
		TexturedRect icon;

		public ContantHolder( int index, Element parent  ) {
			Style("width:0.3289sh;height:0.0855sh;").AppendTo( parent );
			icon = new TexturedRect().AppendTo( this ).Style("middle:0px;") as TexturedRect;
			var atlas = Atlas.Get( "chests" );
			descLabel = new Label( new Unit( 0.027f, LanteTra.UI.SUnit.screenHeight ),  LanteTra.UI.Font.TextAlign.left,  LanteTra.UI.Font.TextVAlign.top, null ).SDF_SetThreshold(0.15f, 0.5f).Style("width:0.2sh;left:0.1sh;top:0.05sh;").AppendTo( this ) as Label;
			switch( index ) {
				case 0:
					icon.SetSprite( atlas[ "icon.silver" ] );
					descLabel.SetText( Localization.GetString( "storage.chests.content.silver" ) );
				break;
				case 1:
					icon.SetSprite( atlas[ "icon.gold" ] );
					descLabel.SetText( Localization.GetString( "storage.chests.content.gold" ) );
				break;
				case 2:
					icon.SetSprite( atlas[ "icon.resource" ] );
					descLabel.SetText( Localization.GetString( "storage.chests.content.resource" ) );
				break;
				case 3:
					icon.SetSprite( atlas[ "icon.booster.normal" ] );
					descLabel.SetText( Localization.GetString( "storage.chests.content.normal" ) );
				break;
				case 4:
					icon.SetSprite( atlas[ "icon.booster.special" ] );
					descLabel.SetText( Localization.GetString( "storage.chests.content.special" ) );
				break;
				case 5:
					icon.SetSprite( atlas[ "icon.booster.legenadry" ] );
					descLabel.SetText( Localization.GetString( "storage.chests.content.legendary" ) );
				break;
			}

			label = new Label( new Unit( 0.06f, LanteTra.UI.SUnit.screenHeight ), LanteTra.UI.Font.TextAlign.left,
				LanteTra.UI.Font.TextVAlign.top, null ).SetColorFilling( Color.white, LanteTra.UI.Font.FontColorFilling.solid )
			                           .SetText( "xx" ).Style("left:0.0986sh;width:0.22sh;height:0.0657sh;top:-0.01sh;").AppendTo( this ) as Label;
		}

		/// <summary>
		/// Records whether the row is greyed, so the saturation and colors change only when that
		/// state flips.
		/// </summary>
		bool dark = false;
		public void SetCount(int min, int max ) {
			// The greyed state depends on max, but the number shown is min. For example,
			// SetCount(2, 5) shows min with an x prefix, while SetCount(2, 0) shows "- - -".
			if( max == 0 ) {
				label.SetText( "- - -" );
				if( !dark ) {
					icon.Render_Correction( RMode_Correction.saturation ).saturation = 0f;
					label.color = new Color( 0.5f, 0.5f, 0.5f );
					descLabel.color = new Color( 0.5f, 0.5f, 0.5f );
				}
				dark = true;
			}
			else {
				// The value is formatted with the N specifier and Helpers.numberFormat, so
				// separators and decimals depend on that format provider.
				label.SetText( string.Format( Helpers.numberFormat, "x{0:N}", min ) );
				if( dark ) {
					// Setting the correction to disabled removes the zero saturation that was
					// applied when the row was greyed.
					icon.Render_Correction( RMode_Correction.disabled );
					label.color = Color.white;
					descLabel.color = Color.white;
				}
				dark = false;
			}
		}
	}
}
