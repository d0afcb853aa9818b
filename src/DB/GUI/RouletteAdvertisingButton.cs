/*
 * Grants a roulette spin in exchange for watching a rewarded video. A tap checks that the active
 * advertisement provider has a video ready and starts it. Only a finished view schedules
 * FreeRorate to run after the current update. FreeRorate logs two metric events, invokes the
 * shared RouletteAction.allowSpin callback if one is set, and marks SpinButtonsPanel's advertising
 * button state as needUpdate.
 */
using DB.Advertisement;
using DB.Progress;
using DB.GUI.Roulette;
using LanteTra;
using LanteTra.UI;

namespace DB.GUI {
	public class RouletteAdvertisingButton : ButtonShared {
		private TexturedRect icon;

		public RouletteAdvertisingButton() : base( string.Empty, TapAction, TextureSprite.roundBig ) {
				Style( "width:0.3723sh;height:0.1160sh;" );
			label.SetFontSize( new Unit( 0.0568f, SUnit.screenHeight ) )
				.Style( "top:0.0251sh;center:-0.0368sh;" );
			SetCustomText();
		}

		public void SetCustomText() {
			label.SetText( Localization.GetString( "roulette.spin.advisory" ) );
		}

		protected override void CreateAdditionContent() {
			icon = new TexturedRect().SetSprite( Atlas.Get( "shared" )["adv.video"], SpriteSetMode.textureAndSize )
				.Style( "right:0.0315sh;middle:0px;width:0.0394sh;height:0.0368sh;z-index:5;" )
				.AppendTo( this ) as TexturedRect;
		}

		public void SetText( string text ) {
			label.SetText( text );
		}

		

		private static void TapAction() {
			UnityEngine.Debug.Log("Free button tap");
			// If no video is ready, the tap does nothing beyond the debug log.
			if ( Advertisement.Advertisement.active.videoReady ) {
				UnityEngine.Debug.Log("Ads ready");
				Advertisement.Advertisement.active.StartRewardedVideo( result => {
					UnityEngine.Debug.Log("Ads finished");
					if ( result == VideoViewResult.finished ) {
						// Skipped or failed views grant nothing, and the spin is run after the
						// current update rather than inside the video result callback.
						Application.ExecuteAfterUpdate( FreeRorate );
					}
				} );
			}
		}

		private static void FreeRorate() {
			UnityEngine.Debug.Log ("Adds callback");

			Metrics.LogEvent( "res.roulette.restore", new[] {
				new MetricEventParam( "advertisement", new MetricEventParam[] {
					new MetricEventParam( "roulette", PlayerState.fuel )
				} )
			} );

			Metrics.LogEvent( "payment", new[] {
				new MetricEventParam( "advertisement", new MetricEventParam[] {
					new MetricEventParam( "roulette.restore", PlayerState.fuel )
				} )
			} );

			UnityEngine.Debug.Log ("After sending");

			if ( RouletteAction.allowSpin != null ) {
				RouletteAction.allowSpin();
			}

			// Set after the spin callback on every rewarded spin, whether or not a callback was
			// registered.
			SpinButtonsPanel.advertisingButtonState = SpinButtonsPanel.AdvertisingButtonState.needUpdate;
		}
	}
}
