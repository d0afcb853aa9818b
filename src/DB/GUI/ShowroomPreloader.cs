/*
 * Covers the screen with a black loading overlay that shows a picture, a loading label and six
 * hexagons pulsing outward in turn. The constructor builds everything and appends the overlay to
 * the root. Update advances one shared progress value and places each hexagon from its base
 * offset, its direction and a staggered sine. Remove also unloads the picture texture loaded in
 * the constructor.
 */
using LanteTra;
using LanteTra.UI;

namespace DB.GUI {
	
	using UnityEngine;
	using Rect = LanteTra.UI.Rect;
	using Font = LanteTra.UI.Font;
	
	public class ShowroomPreloader : TexturedRect {
		public static bool ready;
		TexturedRect[] hexogones;
		Vector2[] hexoOffset, direction;
		Label status;
		Texture pictureTexture;
		
		public ShowroomPreloader() {
			
			this.
				Style("width:100%;height:100%;color:#000000;z-index:300;").
				AppendToRoot();

			// The width is the screen width in pixels and the height is 0.25666666 of it, so 1080
			// px wide gives 277.2 px. InvariantCulture keeps the decimal point a '.' in the style
			// string.
			Element picture = new TexturedRect().
				SetTexture(pictureTexture = Resources.Load("texture/LoaderSalon") as Texture).
				Style("top:0.1sh;center:0px;width:" + Screen.width + "px;height:" + (Screen.width * 0.25666666f).ToString(System.Globalization.CultureInfo.InvariantCulture) + "px;").
				AppendTo(this);

			Element background = new Rect().
				Style("width:0.223sh;height:0.1644sh;center:0.02sh;bottom:0.02sh;color:#333;").
				AppendTo(this);

			hexogones = new TexturedRect[6];

			// hexoOffset, direction and colors are indexed together per hexagon, so each needs six
			// entries to match the loop count of 6.
			hexoOffset = new Vector2[] {
				new Vector2(-0.0539f, -0.0289f),
				new Vector2(-0.021f, -0.0289f),
				new Vector2(0.012f, -0.0289f),
				new Vector2(0.02863f, 0f),
				new Vector2(-0.0052f, 0f),
				new Vector2(-0.0381f, 0f)
			};

			direction = new Vector2[] {
				new Vector2(-1f, -1f).normalized,
				new Vector2(0f, -1f),
				new Vector2(1f, -1f).normalized,
				new Vector2(1f, 1f).normalized,
				new Vector2(0f, 1f),
				new Vector2(-1f, 1f).normalized
			};

			Color[] colors = new Color[] {
				new Color(1f, 1f, 1f),
				new Color(0.7f, 0.75f, 1f),
				new Color(0.85f, 0.8f, 1f),
				new Color(0.8f, 0.8f, 1f),
				new Color(0.9f, 0.9f, 1f),
				new Color(0.8f, 0.9f, 1f)
			};

			for (int i = 0; i < 6; i++) {
				hexogones[i] = new TexturedRect().
					SetSprite(Atlas.Get("shared")["preloader.hexgon"], SpriteSetMode.textureAndSize).
					Style("center:0px;middle:0.0sh;").
					AppendTo(background) as TexturedRect;
				hexogones[i].color = colors[i];
			}

			status = new Label(new Unit(0.06f, SUnit.screenHeight), Font.TextAlign.center, Font.TextVAlign.top, null).
				SetText(Localization.GetString("preloader.loading"), false).
				SetLineHeight(1f).
				SDF_SetThreshold(0.09f, 0.5f).
				Style("width:0.8sh;height:0.1sh;center:0px;bottom:0.2sh;").
				AppendTo(this) as Label;

		}


		float progress;

		public override void Update() {
			base.Update();

			RotationController.Update();

			progress += Time.deltaTime * 3f;

			float delay = 0.5f;

			// Resets once the last hexagon, which starts at 5 × 0.5 = 2.5, has covered about π:
			// after 5.64 units, which is about 1.88 s at 3 units per second.
			if (progress > 3.14 + 5f * delay) {
				progress = 0f;
			}

			for (int i = 0; i < 6; i++) {

				TexturedRect hexo = hexogones[i];
				Vector2 offset = hexoOffset[i];

				// Each hexagon lags 0.5 behind the previous one. Clamping to [0, π] makes the sine
				// rise from 0 to 1 and back once per cycle; for example, progress 2.0 with i = 2
				// gives val 1.0, sin ≈ 0.841, and a shift of about 0.0277 sh along its direction.
				float val = progress - i * delay;

				if (val < 0f) val = 0f;
				if (val > Mathf.PI) val = Mathf.PI;

				Vector2 pos = direction[i] * 0.032894738f * Mathf.Sin(val);

				hexo.center = new Unit(offset.x + pos.x, SUnit.screenHeight);
				hexo.middle = new Unit(offset.y + pos.y, SUnit.screenHeight);
			}
		}

		public override void Remove() {
			base.Remove();
			// Releases the Resources-loaded picture, which is kept in pictureTexture for this
			// purpose.
			Resources.UnloadAsset(pictureTexture);
		}
	}
}
