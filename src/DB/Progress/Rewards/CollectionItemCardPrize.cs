/*
 * Shows a collection-card reward with a count caption and an animated progress bar. The
 * constructor builds a type holder with a "min/max" count label, requests the card icon, and
 * places a tinted progress sprite inside a holder whose width is a percentage. It asks the
 * matching collection (paints, styling, wheels or vinyls) for the progress range and the count
 * produced by the card's count. It then caps the range's top at 1 and starts AnimateProgress,
 * which over two seconds moves the bar width through that range and fades the tint overlay in and
 * out.
 */
using System;
using LanteTra;
using LanteTra.Develop;
using LanteTra.Tools.Unity;
using LanteTra.UI;
using UnityEngine;
using Rect = LanteTra.UI.Rect;
using Font = LanteTra.UI.Font;

namespace DB.Progress.Rewards {
	public class CollectionItemCardPrize : RoulettePrize {

		private Element progressHolder;
		private Element cardFace;
		private Element typeHolder;

		private TexturedRect progressFull;
		private Range progressRange;

		private Atlas rouletteAtlas;

		private Label titleLabel;
		private Label typeLabel;

		private Action openingHandle;

		public CollectionItemCardPrize( ProgressReward reward ) : base( reward ) {
			rouletteAtlas = Atlas.Get( "roulette" );

			typeHolder = new TexturedRect()
				.SetSprite( rouletteAtlas["rewards.typeholder"], SpriteSetMode.textureAndSize )
				.Style( "top:0.3018sh;center:0px;z-index:30;" )
				.AppendTo( this );

			typeLabel = new Label( new Unit( 0.032f, SUnit.screenHeight ), Font.TextAlign.center, Font.TextVAlign.top ).
				SDF_SetThreshold( 0.05f, 0.4f ).
				Style( "width:100%;height:100%;color:#37536a;top:0.000sh;left:-0.002sh;" ).
				AppendTo( typeHolder ) as Label;

			//icon
			SetIcon( "icon_big", "collection_" + (int) ( (CollectionItemCardReward) reward ).item );

			//progress empty part
			progressHolder = new Rect().Style( "width:100%;height:100%;" ).AppendTo( typeHolder );

			progressFull = new TexturedRect()
				.SetSprite( rouletteAtlas["rewards.progress"], SpriteSetMode.textureAndSize )
				.Render_Tint( RMode_TintColor.overlay )
				.Style( "z-index:1;" )
				.AppendTo( progressHolder ) as TexturedRect;

			// An item outside the four cases leaves collectionCount at its default and
			// progressRange unset.
			var collectionCount = new Range();
			// Each case takes both the progress range and the count from the same collection
			// helper, keyed on the card's count.
			switch ( ( (CollectionItemCardReward) reward ).item ) {
				case Collections.CollectionItemID.paints:

					progressRange = Cars.Paint.GetProgressDelta( ( (CollectionItemCardReward) reward ).count );
					collectionCount = Cars.Paint.GetCollectionCount( ( (CollectionItemCardReward) reward ).count );
					break;
				case Collections.CollectionItemID.styling:

					progressRange = Cars.Styling.GetProgressDelta( ( (CollectionItemCardReward) reward ).count );
					collectionCount = Cars.Styling.GetCollectionCount( ( (CollectionItemCardReward) reward ).count );
					break;
				case Collections.CollectionItemID.wheels:

					progressRange = Cars.Wheels.GetProgressDelta( ( (CollectionItemCardReward) reward ).count );
					collectionCount = Cars.Wheels.GetCollectionCount( ( (CollectionItemCardReward) reward ).count );
					break;
				case Collections.CollectionItemID.vinyls:

					progressRange = Cars.Aero.LayerPrefab.GetProgressDelta( ( (CollectionItemCardReward) reward ).count );
					collectionCount = Cars.Aero.LayerPrefab.GetCollectionCount( ( (CollectionItemCardReward) reward ).count );
					break;
			}

			// Example: a count range of min 3 and max 10 shows "3/10".
			typeLabel.SetText( collectionCount.min + @"/" + collectionCount.max, true );

			//fix for circle progress sprites
			if ( progressRange.max > 1 ) {
				// Capping max at 1 keeps the animated width at or below 100%, so a max of 1.2
				// becomes 1.
				progressRange.max = 1;
			}


			// Starts the bar at the range's lower end before the animation runs, so a min of 0.3
			// gives 30% width.
			progressHolder.width = new Percent( progressRange.min * 100 );


			AnimateProgress();

		}

		private void SetTitleText( string text ) {

			titleLabel.SetText( text, true );

			var size = titleLabel.fontParams.calculatedSize;
			var h = LanteTra.UI.GUI.screenHeight;

			//get current label size
			var width = 0.229f * h;
			var height = 0.079f * h;

			//decrease font size if need
			if ( size.x > width || size.y > height ) {
				titleLabel.SetFontSize( new ScreenHeight( 0.038f ) );

				//move up for 2 lines
				if ( size.y > height ) {
					titleLabel.top = new ScreenHeight( 0.195f );
					titleLabel.SetVAlign( Font.TextVAlign.middle );
				}
			}

		}


		public void AnimateProgress() {
			if ( progressHolder == null ) {
				return;
			}

			// Raises the count label above the progress sprite, which sits at z-index 1.
			typeLabel.zIndex = 3;

			var widthProgress = Common.CurveDeserealize( "0:0:0:0;0.4405237:0.4883089:2.177098:2.177098;0.85:1:0:0" );
			var overlayColor = Common.CurveDeserealize( "0:0:0:1.254647;0.4:0.5018588:1.254647:0;0.85:0.5018588:0:-3.345724;1:0:-3.345724:-3.333333" );
			var cardFadeCurve =
				Common.CurveDeserealize(
					"0:0:0:3.333333;0.3:1:3.333333:-2.222222;0.39:0.8:-2.222222:1.90022;0.4952509:1:1.90022:-1.907959;0.6021182:0.7961016:-1.907959:1.890017;0.71:1:1.890017:-1.992477;0.8094915:0.8017654:-1.992477:1.462894;0.945:1:1.462894:-18.18182;1:0:-18.18182:-3.345724" );

			// Declared before it is assigned so that the step lambda can reference routine and
			// stop it.
			ProgressRoutine routine = null;
			routine = new ProgressRoutine( np => {
				// The routine stops itself once the card has been removed, so it no longer writes
				// to detached elements.
				if ( removed ) {
					routine.Stop();
					return;
				}

				//score progress
				progressHolder.width = new Percent( progressRange.GetLerpPosition( widthProgress.Evaluate( np ) ) * 100 );
				// Only the alpha changes over time; the overlay colour itself stays a fixed light
				// green.
				progressFull.color = new Color( 0.5f, 1, 0.5f, overlayColor.Evaluate( np ) );
			}, 2f );

			routine.Start();
		}

	}
}
