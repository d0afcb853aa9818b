/*
 * Base card for displaying a roulette reward: a centred icon, an optional animated shine behind
 * it, a blurred glow copy of the icon, and a one-line caption. The constructor hides the icon and
 * sets the caption from the reward's hint text plus an " xN" count. Subclasses then call SetIcon,
 * which loads the texture from an asset bundle in a callback, sizes and shows the icon, and builds
 * the glow. CreateElement maps each reward type to its subclass, Update scrolls the shine's motion
 * texture, and Remove destroys the glow render texture.
 */
using System;
using LanteTra;
using LanteTra.Develop;
using LanteTra.Images.Filter;
using LanteTra.UI;
using UnityEngine;
using Object = UnityEngine.Object;
using Rect = LanteTra.UI.Rect;
using Font = LanteTra.UI.Font;
using Texture = UnityEngine.Texture;
using Time = UnityEngine.Time;

namespace DB.Progress.Rewards {
	public abstract class RoulettePrize : Rect {
		protected TexturedRect icon;

		private Label label;

		private Vector2 flareOffset;

		private TexturedRect flareTexture;

		private RenderTexture bluredTexture;

		protected RoulettePrize( ProgressReward reward ) {
			Style( "width:0.5sh;height:0.5sh;center:0sh;top:0.0768sh;color:#00f;" );

			// The icon stays hidden until a texture or sprite is set.
			icon = new TexturedRect().Style( "middle:-0.01sh;center:0px;width:0.2052sh;height:0.2052sh;z-index:20;" ).Hide().AppendTo( this ) as TexturedRect;
			// IsNeedFlare is virtual and called from the base constructor, so an override runs
			// before the subclass constructor body and must not depend on subclass fields.
			if ( IsNeedFlare() ) {
				flareTexture = new TexturedRect()
					.SetTexture( UnityEngine.Resources.Load<Texture2D>( "texture/gui/shine/roulette_prize_shine" ) )
					.Render_Mask( RMode_Mask.motion )
					.SetMotionTexture( UnityEngine.Resources.Load<Texture2D>( "texture/gui/shine/roulette_prize_shine_flow" ) )
					.Style( "top:0px;center:0px;width:0.4sh;height:0.4sh;z-index:0;" )
					.SetOuter( true )
					.AppendTo( this ) as TexturedRect;
			}

			// Example: a count of 5 with hint "gold" gives "GOLD x5"; a count of 0 adds no suffix.
			var countSuffix = reward.count != 0 ? " x" + reward.count : string.Empty;
			SetText( reward.hintText.ToUpper() + countSuffix );
		}

		public virtual bool IsNeedFlare() {
			return true;
		}

		/// <summary>
		/// Called lazily by SetText; it builds a single-line caption with a black stroke, placed
		/// below the icon.
		/// </summary>
		protected void CreateLabel() {
			label = new Label( new Unit( 0.042f, SUnit.screenHeight ), Font.TextAlign.center, Font.TextVAlign.top );
			label
				.SDF_Effect_Stroke( Color.black, 0.5f, 0.25f )
				.Style( "width:100%;top:0.35sh;center:0px;" )
				.AppendTo( this )
				.Hide()
				.SetOuter( true );
			label.fontParams.multyline = false;
		}

		protected void SetText( string text ) {
			// Ignored after removal, so late callers do not rebuild a label on a removed element.
			if ( removed ) {
				return;
			}

			if ( label == null ) {
				CreateLabel();
			}

			label.SetText( text ).Show();
		}

		protected void SetIcon( string assetName, string textureName ) {

			// The callback can run after the card is removed, hence the removed and null checks
			// before touching the icon.
			BundleManager.GetBundle( assetName, bundle => {
				if ( removed ) {
					return;
				}

				if ( icon == null ) {
					return;
				}

				var texture = bundle.GetObjectOrNull<Texture2D>( textureName );
				if ( texture == null ) {
					// A missing texture is reported as a warning, and the icon then stays hidden
					// without a glow.
					DevTools.Report( "Reward texture missing '" + textureName + "'", "Quest reward", ReportLevel.warning );

					return;
				}

				const float scaleFactor = 1.4f;
				const float defaultSizeScreenHeight = 760;

				// The size follows the texture's pixel size: a 256-pixel-wide texture gives 256 /
				// 760 * 1.4 ≈ 0.47 screen heights.
				icon.width = new ScreenHeight( texture.width / defaultSizeScreenHeight * scaleFactor );
				icon.height = new ScreenHeight( texture.height / defaultSizeScreenHeight * scaleFactor );

				icon.SetTexture( texture ).Show();
				CreateBlur( texture );
			} );

		}

		/// <summary>
		/// Draws the texture centred on a 160x160 temporary target, blurs it, merges it with white
		/// into bluredTexture, then shows that as a tinted glow behind the icon at z-index 10.
		/// </summary>
		private void CreateBlur( Texture texture ) {
			var rt1 = RenderTexture.GetTemporary( 160, 160, 0 );
			bluredTexture = new RenderTexture( 160, 160, 0 );
			// The centring offset is half the size difference via >> 1, so a 100-pixel texture
			// starts at 30 and a texture larger than 160 gets a negative offset.
			rt1.Create();
			bluredTexture.Create();

			//Blit
			Blit.Applay( texture, ( rt1.width - texture.width ) >> 1, ( rt1.height - texture.height ) >> 1, texture.width, texture.height, rt1 );

			//Fast Blur
			FastBlur.Applay( rt1, null, 3f, 3f, 5 );

			//Color alpha merging
			ColorAlphaMerge.Applay( Texture2D.whiteTexture, rt1, bluredTexture );

			// The temporary target is released once merged; bluredTexture is kept for display and
			// destroyed in Remove.
			RenderTexture.ReleaseTemporary( rt1 );

			var blur = new TexturedRect();
			blur.SetTexture( bluredTexture )
				.Style( "width:0.34sh;height:0.34sh;center:0px;middle:-0.01sh;z-index:10;color:#6dcff6;" ).AppendTo( this );

		}

		/// <summary>
		/// This sprite overload sets the icon immediately from an atlas, with the same removed and
		/// null guards, and creates no glow.
		/// </summary>
		protected void SetIcon( AtlasSprite sprite, SpriteSetMode spriteMode = SpriteSetMode.textureAndSize ) {
			if ( removed ) {
				return;
			}

			if ( icon == null ) {
				return;
			}

			icon.SetSprite( sprite, spriteMode ).Show();
		}

		/// <summary>
		/// Checks run in order and the first matching type wins; a reward that matches none of them
		/// throws.
		/// </summary>
		public static RoulettePrize CreateElement( ProgressReward reward ) {
			if ( reward is Money ) {
				return new MoneyPrize( (Money) reward );
			}

			if ( reward is Gold ) {
				return new GoldPrize( (Gold) reward );
			}

			if ( reward is Boosters ) {
				return new BoosterPrize( (Boosters) reward );
			}

			if ( reward is Fuel ) {
				return new FuelPrize( (Fuel) reward );
			}

			if ( reward is Resources ) {
				return new ResourcesPrize( (Resources) reward );
			}

			if ( reward is SkillPoints ) {
				return new SkillPointsPrize( (SkillPoints) reward );
			}

			if ( reward is Chest ) {
				return new ChestPrize( (Chest) reward );
			}

			if ( reward is ChipsReward ) {
				return new ChipsPrize( (ChipsReward) reward );
			}
			
			if ( reward is CollectionItemCardReward ) {
				return new CollectionItemCardPrize( (CollectionItemCardReward) reward );
			}

			if ( reward is SpecialOfferReward ) {
				return new SpecialOfferPrize( (SpecialOfferReward) reward );
			}

			if ( reward is UnknownReward ) {
				// UnknownPrize builds its own placeholder reward and does not use the one passed
				// in.
				return new UnknownPrize();
			}

			throw new Exception( "Unknown reward" );

		}

		public override void Update() {
			base.Update();

			// Cards without a flare skip the scroll, and flareTexture is only created when
			// IsNeedFlare is true.
			if ( !IsNeedFlare() ) {
				return;
			}

			// Waits until the flare has a material before changing its motion offset.
			if ( flareTexture.GetMaterial() == null ) {
				return;
			}

			// The offset drifts at 0.1 and 0.2 units per second, and each axis wraps to 0 once it
			// passes 1.
			flareOffset += new Vector2( Time.deltaTime * 0.1f, Time.deltaTime * 0.2f );
			if ( flareOffset.y > 1f ) {
				flareOffset.y = 0;
			}
			if ( flareOffset.x > 1f ) {
				flareOffset.x = 0;
			}

			flareTexture.SetMotionOffset( flareOffset );
		}

		public override void Remove() {
			base.Remove();

			// bluredTexture exists only after an icon texture has loaded, hence the null check.
			if ( bluredTexture != null ) {
				bluredTexture.DiscardContents();
				Object.Destroy( bluredTexture );
			}


		}
	}
}
