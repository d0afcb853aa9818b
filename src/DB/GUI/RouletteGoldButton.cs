/*
 * A roulette spin button priced at 50 gold, with the price and a gold icon drawn at its right
 * edge. Unlike the chips button it stays enabled when the player is short. In that case a tap
 * opens the NeedMoreGold popup with the shortfall instead of spinning.
 */
using DB.Progress;
using DB.GUI.Popup;
using LanteTra;
using LanteTra.UI;
using Font = LanteTra.UI.Font;

namespace DB.GUI {
	public class RouletteGoldButton : ButtonShared {
		private TexturedRect icon;

		private Label countLabel;
		private Label titleLabel;

		private static int spinCost = 50;

		public RouletteGoldButton()
			: base(string.Empty, TapAction, TextureSprite.roundBig_Orange) {
			Style( "width:0.3723sh;height:0.1160sh;" );
		}

		/// <summary>
		/// The main label is styled and filled here, together with the cost label that prints
		/// spinCost and the gold icon.
		/// </summary>
		protected override void CreateAdditionContent() {
			label.SetFontSize( new Unit( 0.0568f, SUnit.screenHeight ) ).Style( "top:0.0251sh;center:-0.044sh;" );
			label.SetText( Localization.GetString( "roulette.spin.gold" ) );

			countLabel = new Label( new Unit( 0.06f, SUnit.screenHeight ), Font.TextAlign.left, Font.TextVAlign.top ).
							SetText( spinCost.ToString() ).
							SDF_SetThreshold( 0.05f, 0.5f ).
							Style( "width:0.05sh;height:100%;right:0.02sh;top:0.0215sh;z-index:5;" ).
							AppendTo( this ) as Label;

			icon = new TexturedRect()
				.SetSprite( Atlas.Get( "shared" )["icon.gold.45"], SpriteSetMode.textureAndSize )
				.Style( "right:0.07sh;middle:0px;width:0.0513sh;height:0.0539sh;z-index:5;" )
				.AppendTo( this ) as TexturedRect;
		}

		private static void TapAction() {
			if ( PlayerState.gold < spinCost ) {
				// Example: with 20 gold the popup is given 50 - 20 = 30.
				new NeedMoreGold( spinCost - PlayerState.gold, true );
			} else {
				// The transaction is opened before the gold is deducted and the spin callback
				// runs, matching the chips button.
				GameProgress.BeginAtomicTransaction();
				PlayerState.AddGold( -spinCost );
				if ( RouletteAction.allowSpin != null ) {
					RouletteAction.allowSpin();
				}
			}
		}
	}
}
