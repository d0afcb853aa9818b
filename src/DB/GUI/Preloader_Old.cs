/*
 * Builds a full-screen loading view with a background picture, six animated hexagon sprites and a
 * status label. It chains three asynchronous loads: music, then the shared sound asset, then the
 * garage asset bundle. Each load starts from the previous one's callback and updates the label
 * text. The last one stores the bundle in DB.Garage.cashedAsset and sets the static ready flag.
 * Update animates the hexagons, and Remove unloads the background texture.
 */
using LanteTra;
using LanteTra.Net;
using LanteTra.UI;
using LanteTra.Tools.Unity;
using UnityEngine;

namespace DB.GUI
{
	public class Preloader_Old : TexturedRect
	{
		/// <summary>
		/// ready is set only in the final load callback; nothing here resets it.
		/// </summary>
		public static bool ready;

		TexturedRect[] hexogones;
		Vector2[] hexoOffset;
		Vector2[] direction;

		Label status;
		Texture pictureTexture;

		float progress;


		public Preloader_Old()
		{
			Style("width:100%;height:100%;color:#000000;").AppendToRoot();

			// The height is 0.25666666 of the screen width, so a 1920 px wide screen gives about
			// 492.8 px. The invariant culture keeps a dot as the decimal separator in the style
			// string.
			TexturedRect exploime = (TexturedRect)new TexturedRect()
				.SetTexture(pictureTexture = Resources.Load("texture/LoaderBG") as Texture)
				.Style("top:0.1sh;" +
				"center:0px;" +
				"width:" + Screen.width + "px;" +
				"height:" + (Screen.width * 0.25666666f).ToString(System.Globalization.CultureInfo.InvariantCulture) + "px;")
				.AppendTo( this );



			Element winnerRect = new Rect().Style("width:0.223sh;height:0.1644sh;center:0.02sh;bottom:0.02sh;color:#333;").AppendTo( this );

			hexogones = new TexturedRect[6];
			// Offsets are in screen-height units. Offsets, directions and colors are indexed in
			// step with hexogones.
			hexoOffset = new Vector2[]
			{
				new Vector2(-0.0539f, -0.0289f), new Vector2(-0.021f, -0.0289f),
				new Vector2( 0.0120f, -0.0289f),  new Vector2(0.0286300f, 0.0f),
				new Vector2(-0.005200f, 0.0f), new Vector2(-0.0381f, 0.0f)
			};

			direction = new Vector2[]
			{
				(new Vector2(-1, -1)).normalized, new Vector2(0, -1),
				(new Vector2(1, -1)).normalized,  (new Vector2(1,  1)).normalized,
				new Vector2(0,  1), (new Vector2(-1, 1)).normalized
			};

			Color[] colors = new Color[]
			{
				new Color( 1f,  1f, 1f), new Color(0.7f, 0.75f, 1),
				new Color( 0.85f, 0.8f, 1),  new Color(0.8f, 0.8f,  1),
				new Color(0.9f, 0.9f, 1), new Color(0.8f, 0.9f, 1)
			};

			for (int i = 0; i < 6; i++)
			{
				TexturedRect rc = (TexturedRect)new TexturedRect()
						.SetSprite(Atlas.Get("shared")["preloader.hexgon"], SpriteSetMode.textureAndSize)
						.Style("center:0px;middle:0.0sh;").AppendTo( winnerRect );
				rc.color = colors[i];

				hexogones[i] = rc;
			}


			status = (Label)new Label(Font.Get("MyriadProC"), new Unit(0.06f, SUnit.screenHeight), TextAlign.center, TextVAlign.top, null)
				.SetText("ЗАГРУЗКА МУЗЫКИ")
				.SetLineHeight(1.0f)
				.SDF_SetThreshold(0.09f, 0.5f)
				.Style("width:0.8sh;height:0.1sh;center:0px;bottom:0.2sh;")
				.AppendTo(this);

			MusicManager.correntVolume = 0.2f;

			MusicManager.Play("garage_1", () =>
			{
				status.SetText("ЗАГРУЗКА ЗВУКОВ");
				CachManager.LoadSoundAsset("shared", () =>
				{
					status.SetText("ЗАГРУЗКА ГАРАЖА");
						Request.Asset.Get("location/loc_garage", (AssetBundle asset) =>
						{
							DB.Garage.cashedAsset = asset;
							ready = true;
						}, true,
						null, Request.AssetLoadingErrorReporting.everything);
				});
			});
		}

		public override void Update()
		{
			base.Update();

			RotationController.Update();

			// progress grows by 3 per second, and hexagon i starts i × 0.5 later. Its phase is
			// clamped to 0..π, so the sine moves it out and back once per cycle. The cycle resets
			// above 3.14 + 2.5 = 5.64, about 1.88 s, just as the last hexagon (starting at 2.5)
			// finishes at 2.5 + π.
			progress += Time.deltaTime * 3;
			float max = 0.5f;

			if (progress > 3.14 + 5 * max)
			{
				progress = 0;
			}

			for (int i = 0; i < 6; i++)
			{
				TexturedRect t = hexogones[i];
				Vector2 o = hexoOffset[i];

				float localProgress = progress - i * max;

				if (localProgress < 0)
					localProgress = 0;

				if (localProgress > Mathf.PI)
					localProgress = Mathf.PI;

				// The peak displacement is about 0.0329 screen heights along the hexagon's own
				// direction.
				Vector2 of = (direction[i] * 0.0328947368f) * Mathf.Sin(localProgress);

				t.center = new Unit(o.x + of.x, SUnit.screenHeight);
				t.middle = new Unit(o.y + of.y, SUnit.screenHeight);
			}
		}

		public override void Remove()
		{
			base.Remove();
			// The texture came from Resources.Load in the constructor and is released when the
			// view is removed.
			Resources.UnloadAsset(pictureTexture);
		}
	}
}
