/*
 * Draws a full-screen black loading overlay at z-index 250 with a picture chosen by preloader
 * type, a random advice line for races, a status label and six hexagons that pulse one after
 * another. The constructor appends itself to the root and publishes itself through the static
 * current reference. Update moves the hexagons every frame. Remove fades every part out, clears
 * current, and half a second later removes the element and unloads the picture texture.
 */
using System;
using UnityEngine;
using LanteTra;
using LanteTra.UI;
using LanteTra.Tweener;
using Rect = LanteTra.UI.Rect;
using Font = LanteTra.UI.Font;

namespace DB.GUI
{
	/// <summary>
	/// Представление загрузчика
	/// </summary>
	public class Preloader : TexturedRect
	{
		/// <summary>
		/// Флаг, показывающий что перваход можна закрывать
		/// (Все основыне операции отработали, ресурсы загружены)
		/// </summary>
		public static bool ready = false;
		/// <summary>
		/// Шестиугоники
		/// </summary>
		TexturedRect[] 	hexogones;
		/// <summary>
		/// Картинка прелоадера
		/// </summary>
		TexturedRect	pictureHolder;
		/// <summary>
		/// Совет
		/// </summary>
		Label			adviceLabel;

		/// <summary>
		/// Resting offsets and unit directions in screen-height units, indexed like hexogones;
		/// Update reads six entries from each.
		/// </summary>
		Vector2[]		hexoOffset;
		Vector2[]		direction;
		

		/// <summary>
		/// Статус прелодера
		/// </summary>
		Label			status;
		/// <summary>
		/// Ссылка на текущий прелоадер
		/// </summary>
		public static Preloader current;
		/// <summary>
		/// Текстура с картинкой
		/// </summary>
		private Texture	pictureTexture;

		/// <summary>
		/// Animation phase advanced by Update at 3 units per second and wrapped back to zero after
		/// each full cycle.
		/// </summary>
		float			progress;

		/// <summary>
		/// Представление загрузчика
		/// </summary>
		public Preloader (PreloaderType type)
		{
			Style("width:100%;height:100%;color:#000000;z-index:250;");
			this.AppendToRoot();

			switch(type)
			{
			case PreloaderType.game:
				// Height is Screen.width × 0.25666666, so a 1280 px wide screen gives a picture
				// about 328.5 px high; the invariant culture keeps a decimal point in the style
				// string.
				this.pictureHolder  = new TexturedRect()
					.SetTexture(this.pictureTexture = Resources.Load("texture/LoaderBG") as Texture)
					.Style("top:0.1sh;center:0px;width:" + Screen.width + "px;height:" + (Screen.width * 0.25666666f).ToString(System.Globalization.CultureInfo.InvariantCulture) + "px;")
					.AppendTo(this) as TexturedRect;
				break;
			case PreloaderType.race:
				this.pictureHolder  = new TexturedRect()
					.SetTexture(this.pictureTexture = Resources.Load("texture/LoaderMap") as Texture)
					.Style("top:0.1sh;center:0px;width:" + Screen.width + "px;height:" + (Screen.width * 0.25666666f).ToString(System.Globalization.CultureInfo.InvariantCulture) + "px;")
					.AppendTo(this) as TexturedRect;

				// Integer Random.Range excludes its upper bound, so the key is one of advice.0
				// through advice.14.
				adviceLabel 		= new Label(new ScreenHeight(0.05f), Font.TextAlign.center, Font.TextVAlign.middle, null)
					.SetText(Localization.GetString("advice.title")+"\n"+Localization.GetString("advice." + UnityEngine.Random.Range(0,15)))
					.Style("width:95%;height:0.1sh;bottom:0.25sh;center:0px;")
					.AppendTo(this) as Label;
				break;
			}

			Element hexoHolder = new Rect()
				.Style("width:0.223sh;height:0.1644sh;center:0.02sh;bottom:0.02sh;color:#333;")
				.AppendTo(this);

			hexogones = new TexturedRect[6];
			hexoOffset = new Vector2[]{
				new Vector2(-0.0539f, -0.0289f),
				new Vector2(-0.0210f, -0.0289f),
				new Vector2( 0.0120f, -0.0289f),

				new Vector2( 0.02863f, 0.0000f),
				new Vector2(-0.0052f, 0.0000f),
				new Vector2(-0.0381f, 0.0000f)};

			direction = new Vector2[]{
				new Vector2(-1, -1).normalized,
				new Vector2( 0, -1),
				new Vector2( 1, -1).normalized,

				new Vector2( 1,  1).normalized,
				new Vector2( 0,  1),
				new Vector2(-1,  1).normalized,
			};

			Color[] colors = new Color[]{
				new Color(1.0f, 1.0f, 1.0f),
				new Color(0.7f, 0.75f, 1.0f),
				new Color(0.85f, 0.8f, 1.0f),

				new Color(0.8f, 0.8f, 1.0f),
				new Color(0.9f, 0.9f, 1.0f),
				new Color(0.8f, 0.9f, 1.0f)};

			// All six hexagons share one shared-atlas sprite and differ only by tint; their
			// positions are set each frame in Update.
			for(int i = 0; i < 6; i ++)
			{
				TexturedRect tr = new TexturedRect()
					.SetSprite(Atlas.Get("shared")["preloader.hexgon"], SpriteSetMode.textureAndSize)
					.Style("center:0px;middle:0.0sh;")
					.AppendTo(hexoHolder) as TexturedRect;
				tr.color = colors[i];

				this.hexogones[i] = tr;
			}

			this.status = new Label(new Unit(0.06f, SUnit.screenHeight), Font.TextAlign.center, Font.TextVAlign.top, null)
				.SetText(string.Empty)
				.SetLineHeight(1f)
				.SDF_SetThreshold(0.09f, 0.5f)
				.Style("width:0.8sh;height:0.1sh;center:0px;bottom:0.2sh;")
				.AppendTo(this) as Label;

			current = this;
		}

		/// <summary>
		/// Устанавливает текста статуса
		/// </summary>
		/// <param name="text"> Сообщение о состоянии</param>
		public void SetStatusText(string text)
		{
			this.status.SetText(text);
		}

		/// <summary>
		/// Устанавливает аддитивный элемент
		/// </summary>
		/// <param name="additionElement"> Элемент</param>
		public void SetObject(Element additionElement)
		{
			this.Append (additionElement);
		}

		public override void Update ()
		{
			base.Update ();
			RotationController.Update();

			progress += Time.deltaTime * 3f;

			float single = 0.5f;
			// Each hexagon starts 0.5 later than the one before, so the last starts at 2.5 and
			// finishes its half sine at 2.5 + π; resetting just past 5.64 repeats the cycle about
			// every 1.88 seconds.
			if(progress > 3.14f + 5 * single)
				progress = 0f;



			for(int i = 0; i < 6; i ++)
			{
				TexturedRect hexogone = this.hexogones[i];
				Vector2 offset = this.hexoOffset[i];

				// Clamping p to the range 0 to π makes sin(p) rise from 0 to 1 and back, so a
				// hexagon rests at its offset before its turn and after it. For example, at
				// progress 1.0 hexagon 1 has p = 0.5 and moves about 0.0158 screen heights along
				// its direction.
				float p = progress - i * single;

				if(p < 0)
					p = 0;
				if(p > Mathf.PI)
					p = Mathf.PI;

				// The largest displacement, at sin(p) = 1, is about 0.0329 screen heights.
				Vector2 dir  = this.direction[i] * 0.032894738f * Mathf.Sin(p);

				hexogone.center = new Unit(offset.x + dir.x, SUnit.screenHeight);
				hexogone.middle = new Unit(offset.y + dir.y, SUnit.screenHeight);
			}
		}

		/// <summary>
		/// Убиает представление
		/// </summary>
		public override void Remove ()
		{
			for(int i = 0; i < 6; i ++)
			{
				this.hexogones[i].FadeOut(0.4f);
			}

			this.status.FadeOut(0.4f);
			this.pictureHolder.FadeOut(0.4f);

			// The overlay fades over 0.5 s, longer than its children's 0.4 s, and the timer below
			// waits the same 0.5 s.
			this.FadeOut(0.5f);
			if(adviceLabel != null)
				this.adviceLabel.FadeOut(0.4f);

			// If the element is already marked removed when the timer fires, only a warning is
			// logged and the texture is not unloaded.
			new Timer(0.5f, ()=>{
				if(this.removed)
					Debug.LogWarning("preloader removing error. Already removed;");
				else
				{
					base.Remove();
					Resources.UnloadAsset(this.pictureTexture);
				}
			}, "Preloader.Remove");

			// Cleared at once rather than after the fade, and only when it still points here, so a
			// preloader created in the meantime stays current.
			if(Preloader.current == this)
				Preloader.current = null;
		}

	}
}
