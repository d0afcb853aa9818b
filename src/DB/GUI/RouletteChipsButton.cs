/*
 * A roulette spin button that costs one chip. A tap with enough chips opens a progress
 * transaction, deducts the cost and invokes the shared allowSpin callback. Update disables the
 * button on every frame where the chip balance is below the cost.
 */
using DB.Progress;
using LanteTra;
using LanteTra.UI;

namespace DB.GUI {
	public class RouletteChipsButton : ButtonShared {
		private TexturedRect icon;

		private static int spinCost = 1;

		public RouletteChipsButton() : base( string.Empty, TapAction, TextureSprite.roundBig ) {
			Style( "width:0.3723sh;height:0.1160sh;" );
			label.SetFontSize( new Unit(0.0568f, SUnit.screenHeight)  )
				.Style( "top:0.0251sh;center:-0.0368sh;" );
			label.SetText( Localization.GetString( "roulette.spin.chips" ) );
		}

		protected override void CreateAdditionContent() {
			icon = new TexturedRect()
				.SetSprite( Atlas.Get( "roulette" )["rewards.coin"], SpriteSetMode.textureAndSize )
				.Style( "right:0.0315sh;middle:0px;width:0.0513sh;height:0.0539sh;z-index:5;" )
				.AppendTo( this ) as TexturedRect;
		}

		private static void TapAction() {
			// With too few chips the tap is ignored, which covers a tap arriving before Update has
			// disabled the button.
			if ( Roulette.RouletteDataManager.chips >= spinCost ) {
				GameProgress.BeginAtomicTransaction();
				Roulette.RouletteDataManager.AddChips( -spinCost );
				if ( RouletteAction.allowSpin != null ) {
					RouletteAction.allowSpin();
				}
			}
		}

		/// <summary>
		/// Re-evaluated every frame, so the button turns on again as soon as the chip balance
		/// reaches spinCost.
		/// </summary>
		public override void Update() {
			base.Update();
			if ( Roulette.RouletteDataManager.chips < spinCost ) {
				Disable( true );
			} else {
				Disable( false );
			}
		}
	}
}
