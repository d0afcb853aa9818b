/*
 * Builds the full-screen window that opens before a race or other activity: a header with a region
 * icon and title, a framed picture, an optional frozen screenshot behind everything, and optional
 * blocks for reward, difficulty, reward cards, boosters and a start button. The constructor builds
 * the shared frame and grabs the camera image; InitWindow then runs the overridable CreateContent,
 * where subclasses call the Create* helpers. Those helpers queue entrance animations on a shared
 * ActionSequence and add exit animations to onDesapear. Update drives the picture's fade-in.
 * Remove restarts camera rendering before the base removal.
 */
using DB.Activty;
using DB.Boosters;
using DB.Cars;
using DB.Environments;
using DB.Events;
using DB.GUI.Popup;
using DB.PremiumShop.Actions;
using DB.PremiumShop.Actions.Shop.Pack;
using DB.Progress;
using LanteTra;
using LanteTra.UI;
using LanteTra.UI.Animations;
using UnityEngine;
using Application = LanteTra.Application;
using Color = LanteTra.UI.Animations.Color;
using Font = LanteTra.UI.Font;
using Rect = LanteTra.UI.Rect;

namespace DB.GUI.CityMap
{
	///<summary>Stared from 0.2.102.
	/// Окно начала какой-либо активности. От этого окна наследуется STARTREACE, RESUMERACE, ЫХ СКИНЫ.
	/// 0.2.110 - Создание окна само по себе.
	///</summary>
	public class BeginRaceWindow : WindowFull
	{
		//Свойства окна
		private Routine routine;
		/// <summary>
		/// Runs from 0 to 1 during the fade-in; Update advances it by deltaTime * 1.2, so the
		/// reveal takes about 0.83 s.
		/// </summary>
		protected float routineProgress;

		//Элементы окна
		private TexturedRect regionIcon;
		private Label titleLabel;

		private TexturedRect windowPicture;

		/// <summary>
		/// Holds the captured camera frame; it stays null when the current environment has no
		/// camera.
		/// </summary>
		private Element freezeBack;

		//При открытии окна останавливается рендеринг камеры и берется скриншот, который 
		//становится задником для окна. КалатацияДо  - Возникла необходимость запоминать данные
		//окружения окна. КалатцияПосле - используется в Window.Remove.
		private Environment environment;

		//Родной атлас карты.
		protected Atlas atlasMap;
		//Атлас для общих ресурсов.
		protected Atlas atlasShared;

		/// <summary>
		/// Set once in the constructor; its id chooses the header icon and DefaultStartChecking
		/// uses it to validate the selected car.
		/// </summary>
		public readonly Region region;
		protected Activity activity;

		/// <summary>
		/// Created in InitWindow, filled by the Create* helpers, and its delays are computed only
		/// after CreateContent returns.
		/// </summary>
		protected ActionSequence oppeningSequence;

		/// <summary>0.2.120
		/// Сработает при запуске свойства. Если внешний сценарий (Обучение) назначил что-то для запуска при 
		/// запуске активности, сработает этот делегат. А окно просто вызовет этот делегат.
		/// </summary>
		public event System.Action onActivityStarted;

		/// <summary>
		/// Only the shared frame is built here; subclass content is added later through InitWindow
		/// and CreateContent, so fields such as boosterHolder and startButton are still null when
		/// this constructor ends.
		/// </summary>
		public BeginRaceWindow(Region region, Activity activity)
		{
			this.region = region;
			this.activity = activity;

			atlasMap = Atlas.Get("cityMap");
			atlasShared = Atlas.Get("shared");

			//0.2.115 - 0.3544
			this.regionIcon = new TexturedRect()
				.Style("left:0.12sh;top:0.0157sh;color:#fff0;")
				.Animate(0.8f, CurvesPrefab.smoothStop, new Left(0.021f), new Color(1, 1, 1, 1))
				.AppendTo(this.header)
				as TexturedRect;

			this.titleLabel = new Label(new Unit(0.062f, SUnit.screenHeight), Font.TextAlign.left, Font.TextVAlign.top)
				.SetColorFilling(UnityEngine.Color.white, new UnityEngine.Color(0.55f, 0.75f, 0.98f), Font.FontColorFilling.verticalGradient)
				.SetText("???")
				.Style("width:0.85sh;height:0.058sh;left:0.22sh;top:0.008sh;color:#fff0;")
				.AppendTo(this.header)
				as Label;

			// Only ids 0 and 1 get an icon; any other id leaves regionIcon without a sprite, but
			// it still plays its slide-in animation.
			switch (this.region.id)
			{
				case 0:
					this.regionIcon.SetSprite(atlasShared["car.class.big.a"]);
				break;

				case 1:
					this.regionIcon.SetSprite(atlasShared["car.class.big.b"]);
				break;
			}

			//Небольшая пауза, чтобы лейбл ушел вправо к концу анимации,
			//тогда анимация лейбла будет едина и непрерывна.
			//В методе System.Action(() =>) сработает анимация лейбла.
			//Параметр - задержка перед созданием таймера.
			new Timer(0.2f, () =>
			{
				titleLabel.Animate
				(
					0.5f, CurvesPrefab.smoothStop,
					new Left(0.1078f),
					new Color(1, 1, 1, 1)
				);
			}, "BeginRaceWindow.constructor");

			//0.2.121
			windowPicture = new TexturedRect()
				.Style("width:0.7368sh;height:0.4210sh;left:0px;top:0.0px;")
				.AppendTo(container) as TexturedRect;

			// The stencil sprite supplies both the texture and its UV segment, so the picture is
			// masked by that sprite's shape across the full screen area.
			AtlasSprite stencil = atlasShared["window.container.fade"];
			windowPicture.Render_Mask(RMode_Mask.stensil)
				.SetStencilTexture(stencil.texture)
				.SetStencilProjection(new Vector4(0, 0, Screen.width, Screen.height))
				.SetStencilSegments(stencil.uv)
				.SetStencilFade(0f, 1f);

			// Kept so Remove can check later whether this environment was removed, even if
			// Environment.current has changed by then.
			environment = Environment.current;
			MainGameCamera view = environment.GetCamera();
			if (view != null)
			{
				// Rendering stays stopped until Remove calls ContinueRendering, so every path that
				// closes the window must reach Remove.
				RenderTexture freezeTex = view.CaptureScreenAndStopRendering(0);
				freezeBack = new TexturedRect()
					.SetTexture(freezeTex)
					.Style("width:100%;height:100%;pixel-correction:1;z-index:-50;")
					.Render_Correction(RMode_Correction.alphaSmoothStep)
					.SetAlphaSmoothStep(-1f, -1f)
					.AppendTo(this);
			}

			//Я не отправляю ивент в конструкторе, потому что в конструкторе может
			//пройти слишком много времени, и объект может быть удален.
			//Задержка на один кадр тут оптимальна.
			Application.ExecuteAfterUpdate(
				() => { Manager.Map_RaceWindowOpened(this); }
			);

			// Starts the picture reveal on the next Update; nothing in this class sets fadeOut.
			routine = Routine.fadeIn;

			// Each Create* helper adds its own handler to this event too, so the exit animation
			// combines the frame with whatever content the subclass built.
			onDesapear += () =>
			{
				windowPicture.FadeOut(0.2f);
				regionIcon.Animate
				(
					0.2f,
					new Left(-0.3f),
					new Color(new Vector4(1f, 1f, 1f, 0f))
				);
				// The first Animate(0.05f) acts as a short delay, so the title starts moving just
				// after the icon.
				titleLabel
					.Animate(0.05f)
					.Animate
					(
						0.2f,
						new Left(-0.3f),
						new Color(new Vector4(1f, 1f, 1f, 0f))
					);
			};
		}

		/// <summary>
		/// Protected so subclasses can replace the "???" placeholder set in the constructor.
		/// </summary>
		protected void SetTitle(string title)
		{
			titleLabel.SetText(title);
		}

		protected void SetBackPicture(string pictureName)
		{
			Texture lapPic = MapViewNew.textureAsset.GetObjectOrNull<Texture>(pictureName);
			windowPicture.SetTexture(lapPic);
		}

		/// <summary>0.3.579 - Перегрузка, чтобы задавать текстурами, не только спрайтами</summary>
		protected void SetBackPicture(Texture picture)
		{
			windowPicture.SetTexture(picture);
		}

		/// <summary>
		/// The order matters: the sequence must exist before CreateContent adds to it, and
		/// CalculateDeleys must run after every Add and before base.InitWindow.
		/// </summary>
		protected override void InitWindow()
		{
			// Made here, with the content: an empty sequence removes itself on its first update,
			// which can come before the window's first Update (a tap makes the window after layout).
			oppeningSequence = new ActionSequence(20, true);
			CreateContent();
			oppeningSequence.CalculateDeleys();

			base.InitWindow();
		}

		/// <summary>Должен создаваться после создания кнопки старта</summary>
		protected virtual void CreateContent()
		{
		}

		public override void Update()
		{
			base.Update();

			// Only fadeIn does work; idle and fadeOut fall through without changing anything.
			switch (routine)
			{
				case Routine.fadeIn:
					routineProgress += Time.deltaTime * 1.2f;
					// Clamps to 1 and switches to idle, so the final frame is drawn exactly at
					// progress 1.
					if (routineProgress >= 1f)
					{
						routineProgress = 1f;
						routine = Routine.idle;
					}

					float fr_w = windowPicture.v2Size.y;

					float lap_l = windowPicture.v2Position.x;
					//Значение -0.5 делает список центрированным. При 0 картинка начинает двигается за пределами экрана.
					lap_l = (Screen.width + fr_w * 2) * (routineProgress - 0.5f);

					// The mask window is twice the picture height wide and slides across the
					// screen. With Screen.width 1920 and fr_w 400, lap_l runs from -1360 at
					// progress 0, through 0 at 0.5, to +1360 at 1, while alpha rises from 0.2 to
					// 1.0.
					windowPicture.SetStencilProjection(new Vector4(lap_l, windowPicture.v2Position.y, fr_w * 2, fr_w));
					//Эффект появления проявлением из чёрного цвета.
					windowPicture.color = new UnityEngine.Color(1f, 1f, 1f, 0.2f + 0.8f * routineProgress);
				break;
			}
		}

		public override void Close()
		{
			// The icon and title slide out after the base close; this is separate from the
			// onDesapear handlers.
			base.Close();

			regionIcon.Animate
			(
				0.4f,
				new Left(-0.2f),
				new Color(new Vector4(1f, 1f, 1f, 0f))
			);
			titleLabel.Animate
			(
				0.4f,
				new Left(-0.1f),
				new Color(new Vector4(1f, 1f, 1f, 0f))
			);
		}

		/// <summary>
		/// When the captured environment has already been removed, this returns without restarting
		/// the camera and without calling base.Remove. Otherwise the camera of the current
		/// environment is resumed before the base removes the window's elements.
		/// </summary>
		public override void Remove()
		{
			//Проверка на случай, если окружение будет удалено.
			if (environment.removed)
			{
				return;
			}

			//0.2.117 - Запуск рендера до удаления любого базового объекта окна.
			MainGameCamera cam = Environment.current.GetCamera();
			if (cam != null)
			{
				cam.ContinueRendering();
			}

			base.Remove();
		}

		/// <summary>
		/// Protected so subclasses can read the same states; only fadeIn has behaviour in Update.
		/// </summary>
		protected enum Routine
		{
			fadeIn, fadeOut, idle
		}

		//0.3.34
		protected enum WidthVariant
		{
			small, huge
		}
		/// <summary>
		/// Suffixes indexed by race length, for subclasses to append to resource names.
		/// </summary>
		protected static string[] raceLengthModiff = { "", "_quarter", "_half" };

		#region Описание гонки
		//0.2.125 - Описание награды и сложности. Переделка Legasy фона и описания на новую графику.
		private Element definitionHolder;

		private Label difLabel;
		private TexturedRect difPicture;

		#region 0.2.125
		/// <summary>Создание панели заднего плана под описанием</summary>
		protected void CreateRaceDesctiprion()
		{
			definitionHolder = new TexturedRect()
				.SetSprite(atlasMap["window.definition.back"])
				.Style("width:0.8578sh;height:0.110sh;bottom:0px;left:0px;bottom:0.015sh;color:#fff0;")
				.AppendTo(container)
				.Animate(0.15f)
				.FadeIn(0.2f);

			// Both helpers add children to the same back panel and register their own exit
			// animations.
			Description_Reward(definitionHolder);
			Description_Defficulty(definitionHolder);
		}

		private void Description_Reward(Element parent)
		{

			// This local label hides the titleLabel field; the exit handler below captures the
			// local one.
			Label titleLabel = new Label(new ScreenHeight(0.036f), Font.TextAlign.left)
				.SetText(Localization.GetString("raceWindow.desc.reward"))
				.SDF_Effect_Stroke(UnityEngine.Color.black, 0.6f, 0.588f)
				.Style("width:0.4sh;height:0.04sh;left:-0.05sh;top:-0.002sh;color:#fff0;")
				.AppendTo(parent)
				.Animate(0.1f)
				.Animate
				(
					0.2f,
					new Left(0.0473f),
					new Color(UnityEngine.Color.white)
				)
				as Label;

			// The name is the key UpdateRaceDesctiprion uses to find this label again, so renaming
			// it breaks the refresh.
			Label silverLabel = new Label(new ScreenHeight(0.06f), Font.TextAlign.left)
				.SetText(activity.winMoney.ToString(Helpers.numberFormat))
				.Style("width:0.4sh;height:0.04sh;left:0.0sh;top:0.035sh;color:#fff0;")
				.AppendTo(parent)
				.SetName("silverLabel")
				.Animate(0.2f)
				.Animate
				(
					0.2f,
					new Left(0.1052f),
					new Color(UnityEngine.Color.white)
				)
				as Label;

			Element silverIcon = new TexturedRect().SetSprite(atlasShared["icon.silver.45"])
				.Style("top:0.045sh;left:-0.05sh;color:#fff0;")
				.Animate(0.3f)
				.Animate
				(
					0.2f,
					new Left(0.043f),
					new Color(UnityEngine.Color.white)
				)
				.AppendTo(parent);

			//0.2.126 - В отдельууб технологию анимации.
			Element expaIcon = new TexturedRect().SetSprite(atlasShared["icon.expa.45"])
				.Style("top:0.045sh;left:0.25sh;color:#fff0;")
				.Animate(0.35f)
				.Animate
				(
					0.2f,
					new Left(0.28f),
					new Color(UnityEngine.Color.white)
				)
				.AppendTo(parent);

			Label expaLabel = new Label(new ScreenHeight(0.06f), Font.TextAlign.left)
				.SetText(activity.winExpa.ToString(Helpers.numberFormat))
				.Style("width:0.4sh;height:0.04sh;left:0.30sh;top:0.035sh;color:#fff0;")
				.AppendTo(parent)
				.SetName("expaLabel")
				.Animate(0.2f)
				.Animate
				(
					0.2f,
					new Left(0.35f),
					new Color(UnityEngine.Color.white)
				)
				as Label;

			// Slides the reward elements back out while fading them; the labels wait 0.02 s first.
			onDesapear += () =>
			{
				titleLabel.Animate
				(
					0.2f,
					new Left(-0.045f),
					new Color(new UnityEngine.Color(1, 1, 1, 0))
				);
				silverIcon.Animate
				(
					0.15f,
					new Left(-0.045f),
					new Color(new UnityEngine.Color(1, 1, 1, 0))
				);
				silverLabel
					.Animate(0.02f)
					.Animate
					(
						0.15f,
						new Left(0f),
						new Color(new UnityEngine.Color(1, 1, 1, 0))
					);
				expaIcon.Animate
				(
					0.15f,
					new Left(0.2f),
					new Color(new UnityEngine.Color(1, 1, 1, 0))
				);
				expaLabel
					.Animate(0.02f)
					.Animate
					(
						0.15f,
						new Left(0.3f),
						new Color(new UnityEngine.Color(1, 1, 1, 0))
					);
			};
		}

		private void Description_Defficulty(Element parent, int overwriteDiff = -1)
		{
			// With a 4:3 screen (1.33) this is true, and the difficulty label and picture end
			// further from the right edge (0.05 and 0.12 instead of 0 and 0.07).
			bool aspectNarrow = LanteTra.UI.GUI.aspectRation < 1.4f;
			int diff = activity.GetDifficulty(Car.selected);

			// -1 means no override; any other value replaces the difficulty computed for the
			// selected car.
			if (overwriteDiff != -1)
			{
				diff = overwriteDiff;
			}

			// Kept in fields rather than locals so SetDifficulty can refresh them later from
			// UpdateRaceDesctiprion.
			difLabel = new Label(new Unit(0.036f, SUnit.screenHeight), Font.TextAlign.center)
				.SetColorFilling()
				.Style("width:0.36sh;height:0.032sh;right:-0.07sh;top:0.003sh;color:#fff0;")
				.AppendTo(parent)
				as Label;

			difPicture = new TexturedRect()
				.Style("right:-0.03sh;bottom:0.015sh;color:#fff0;")
				.AppendTo(parent)
				as TexturedRect;

			// Fills text and sprite before the entrance animation starts, so the first visible
			// frame is already correct.
			SetDifficulty(diff);

			difLabel
				.Animate(0.15f)
				.Animate
				(
					0.2f,
					new Color(UnityEngine.Color.white),
					new Right(aspectNarrow ? 0.05f : 0f)
				);
			difPicture
				.Animate(0.25f)
				.Animate
				(
					0.2f,
					new Color(UnityEngine.Color.white),
					new Right(aspectNarrow ? 0.12f : 0.07f)
				);

			onDesapear += () =>
			{
				difLabel.Animate
				(
					0.2f,
					new Color(new Vector4(1f, 1f, 1f, 0f)),
					new Right(-0.10f)
				);
				difPicture.Animate
				(
					0.2f,
					new Color(new Vector4(1f, 1f, 1f, 0f)),
					new Right(-0.02f)
				);
			};
		}

		/// <summary>
		/// Handles difficulties 1 to 4 only; any other value leaves the label text and sprite as
		/// they were. It requires Description_Defficulty to have created difLabel and difPicture.
		/// </summary>
		protected void SetDifficulty(int difficulty)
		{
			switch (difficulty)
			{
				//Non, E, Easy
				case 1:
					difLabel.SetText
					(
						Localization.GetString("activity.difficulty") +
						" <* c:0f0;>" + Localization.GetString("activity.difficulty.easy") +
						"</>"
					);
					difPicture.SetSprite(atlasMap["difficulty.easy"]);
				break;

				//N, Norm, Normal
				case 2:
					difLabel.SetText
					(
						Localization.GetString("activity.difficulty") +
						" <* c:fff;>" + Localization.GetString("activity.difficulty.normal") +
						"</>"
					);
					difPicture.SetSprite(atlasMap["difficulty.normal"]);
				break;

				//H, High, Hardre
				case 3:
					difLabel.SetText
					(
						Localization.GetString("activity.difficulty") +
						" <* c:f70;>" + Localization.GetString("activity.difficulty.high") +
						"</>"
					);
					difPicture.SetSprite(atlasMap["difficulty.hard"]);
				break;

				//R, Racer, Racer
				case 4:
					difLabel.SetText
					(
						Localization.GetString("activity.difficulty") +
						" <* c:f00;>" + Localization.GetString("activity.difficulty.unreal") +
						"</>"
					);
					difPicture.SetSprite(atlasMap["difficulty.unreal"]);
				break;
			}
		}

		/// <summary>
		/// Re-reads reward money, experience and difficulty from the activity and the currently
		/// selected car, for use after either changes while the window is open.
		/// </summary>
		protected void UpdateRaceDesctiprion()
		{
			Label silver = definitionHolder["silverLabel"] as Label;
			silver.SetText(activity.winMoney.ToString(Helpers.numberFormat));

			Label expa = definitionHolder["expaLabel"] as Label;
			expa.SetText(activity.winExpa.ToString(Helpers.numberFormat));

			int diff = activity.GetDifficulty(Car.selected);
			SetDifficulty(diff);
		}
		#endregion
		#endregion

		#region Карточки
		protected void CreateCardHolder(Activity activity)
		{
			// Reads the rewards from the activity passed in, which may differ from the activity
			// field.
			ProgressReward[] rewards = activity.rewards;

			TexturedRect rewardBack = new TexturedRect()
				.SetSprite(atlasMap["window.reward.back"].FlopU())
				.Style("width:1.13sh;left:0sh;top:0.0056sh;color:#fff0;")
				.AppendTo(container) as TexturedRect;

			TexturedRect cardsBack = new TexturedRect()
				.SetSprite(atlasMap["window.cards.back"])
				.Style("width:0.8486sh;height:0.5763sh;right:0px;top:-0.05sh;color:#fff0;")
				.AppendTo(container) as TexturedRect;

			Label rewardTitle = new Label(new Unit(0.045f, SUnit.screenHeight), Font.TextAlign.center)
				.Style("width:0.4sh;height:0.0526sh;left:0.42sh;top:0.003sh;color:#fff0;")
				.AppendTo(rewardBack) as Label;

			// The title depends on whether the cards are random or fixed.
			if (activity.cardsAreRandom)
			{
				rewardTitle.SetText(Localization.GetString("randomRace.randomReward"));
			}
			else
			{
				rewardTitle.SetText(Localization.GetString("randomRace.reward"));
			}

			// These entries are timed when CalculateDeleys runs in InitWindow, so this method must
			// be called from CreateContent.
			oppeningSequence
				.Add(0.30f, () =>
				{
					cardsBack.Animate(1.0f, CurvesPrefab.smoothStop, new Color(1, 1, 1, 1)); ;
				})
				.Add(0.48f, () =>
				{
					rewardTitle.Animate
					(
						0.9f, CurvesPrefab.smoothStop,
						new Color(1, 1, 1, 1), new Left(0.32f)
					);
				})
				.Add(0.15f, () =>
				{
					rewardBack.Animate
					(
						1.4f,
						CurvesPrefab.smoothStop,
						new Color(1, 1, 1, 0.2f)
					);
				});

			// One card for each reward, in reward order; an empty reward array creates no cards.
			SmallCard[] cards = new SmallCard[rewards.Length];

			//Создание карточек
			for (int c = 0; c < rewards.Length; c++)
			{
				SmallCard card = SmallCard.CreateElement(rewards[c]);
				cards[c] = card
					.Style("top:0.087sh;z-index:20;")
					.AppendTo(container)
					as SmallCard;
			}

			//Расчёт отступов между карточками
			float cardWidth = 0.15f;
			float cardShift = cardWidth * rewards.Length;
			// Centres the row on 0.52 screen heights. With 3 rewards, cardShift is 0.45 and
			// cardLeft is 0.295, so the cards sit at 0.295, 0.445 and 0.595.
			float cardLeft = 0.52f - cardShift * 0.5f;

			for (int i = 0; i < rewards.Length; i++)
			{
				cards[i].left = new Unit(cardLeft + i * cardWidth, SUnit.screenHeight);

				//Отдельный объект
				int k = i;

				// The copy k is needed because a for-loop variable is shared by all lambdas;
				// without it each lambda would read i after the loop, equal to rewards.Length, and
				// index past the array. Card i fades in at 0.80 + 0.15·i, so 0.80, 0.95 and 1.10
				// for three cards.
				oppeningSequence
					.Add(0.80f + i * 0.15f, () =>
					{
						// The window can be removed before the delayed step runs, so removed cards
						// are skipped.
						if (!cards[k].removed)
						{
							cards[k].FadeIn(0.5f);
							cards[k].firstChild.FadeIn(0.5f);
						}
					});
			}

			// With time 0.30, card i waits 0.009·i s and then slides 0.40 left over 0.12 + 0.06·i
			// s, so later cards leave slightly later and slower.
			onDesapear += () =>
			{
				float time = 0.30f;
				for (int i = 0; i < rewards.Length; i++)
				{
					float left = cards[i].left.value;
					cards[i]
						.Animate(time * (0.03f * i), new Delay())
						.Animate
						(
							time * (0.40f + i * 0.2f),
							new Left(left - 0.40f),
							new Color(new UnityEngine.Color(1, 1, 1, 0))
						);
					cards[i].FadeOutChildrenRecursively(time * 0.8f);
				}

				rewardBack.Animate
				(
					time * 0.7f,
					new Left(-0.40f),
					new Color(1, 1, 1, 0)
				);
				rewardBack.FadeOutChildrenRecursively(time * 0.6f);
			};
		}
		#endregion

		#region Бустеры
		protected Element boosterHolder;

		/// <summary>0.2.127 - Кода что-либо оставляет данные при присоединении к контейнеру.</summary>
		public BoosterSlot booster_car { get; protected set; }
		public BoosterSlot booster_pers { get; protected set; }

		protected void CreateBoosterHolder(Car car, Activity activity)
		{

			// Both slots are created hidden and appear only through the opening sequence step
			// below.
			boosterHolder = new Rect()
				.Style("width:0.4315sh;height:0.28sh;top:0.02sh;right:0.105sh;color:#fff1;")
				.AppendTo(container);

			booster_car = new BoosterSlot(BoosterTarget.car, car, activity)
				.Style("left:0.01sh;top:0.070sh;")
				.AppendTo(boosterHolder)
				.Hide()
				as BoosterSlot;

			booster_pers = new BoosterSlot(BoosterTarget.character, car, activity)
				.Style("right:0.01sh;top:0.070sh;")
				.AppendTo(boosterHolder)
				.Hide()
				as BoosterSlot;

			Label boosterTitle = new Label(new Unit(0.045f, SUnit.screenHeight), Font.TextAlign.center)
				.SetText(Localization.GetString("boosters.title"))
				.Style("width:100%;height:0.0526sh;top:-0.0105sh;color:#fff0;left:-0.1sh;")
				.AppendTo(boosterHolder)
				as Label;

			//Автоматическое скрытие и появление окна при открытии и закрытии окна с бустерами
			booster_car.onBoosterWindowTogled += BoosterWindowToggled;
			booster_pers.onBoosterWindowTogled += BoosterWindowToggled;

			// Without the progress flag the whole holder stays hidden; UnlockBoosters can show it
			// later.
			if (!GameProgress.GetFlag(ProgressFlag.boostersUseAvailable))
			{
				boosterHolder.Hide();
			}

			// Re-checks removal because the window may be gone before this delayed step runs.
			oppeningSequence
				.Add(0.2f, () =>
				{
					//0.2.137 исправление ошибки
					if (boosterHolder.removed)
					{
						return;
					}

					booster_car.FadeInSlot();
					booster_pers.FadeInSlot();

					booster_car.Show();
					booster_pers.Show();

					boosterTitle.Animate
					(
						0.2f,
						new Left(0f),
						new Color(UnityEngine.Color.white)
					);
				});

			//Анимация исчезания
			//Добавлено 0.1.101
			onDesapear += () =>
			{
				// Each slot fades out its own content; the title slides 0.1 right as it fades.
				booster_car.FadeOutSlot();
				booster_pers.FadeOutSlot();

				boosterTitle.Animate
				(
					0.2f,
					new Left(0.1f),
					new Color(new UnityEngine.Color(1, 1, 1, 0))
				);
			};
		}

		/// <summary>
		/// Без этого при возобновлении гонки продолжают светиться бустеры, и когда
		/// игрок перезапускает гонку, пакет расходуется преждевременно. 0.2.131 - фикс
		/// сброса бустера. Было "activeBoosterInSlot = -10" и "booster_Info_Put(activeBoosterInSlot, 0)",
		/// но после этого при переключении настроек возникал конфликт. 0.2.60 - Более старый коммент
		/// Теперь через ClrearSlot.
		/// </summary>
		protected void ClearBoosters()
		{
			if (boosterHolder.removed)
			{
				return;
			}

			if (booster_car != null)
			{
				booster_car.ClrearSlot();
			}
			if (booster_pers != null)
			{
				booster_pers.ClrearSlot();
			}
		}

		/// <summary>
		/// Older layout: splitters on both sides and slots visible immediately, with no
		/// opening-sequence entries.
		/// </summary>
		protected void CreateBoosterHolder_Legacy(Car car, Activity activity)
		{
			boosterHolder = new Rect()
				.Style("width:0.436sh;height:0.3486sh;middle:0px;center:-0.011sh;")
				.AppendTo(container);

			new StretchVertical(new Unit(0.0355f, SUnit.screenHeight))
				.SetSprite(atlasMap["window.splitter"], new Unit(27f))
				.Style("height:100%;left:0px;")
				.AppendTo(boosterHolder);

			new StretchVertical(new Unit(0.0355f, SUnit.screenHeight))
				.SetSprite(atlasMap["window.splitter"], new Unit(27f))
				.Style("height:100%;right:0px;")
				.AppendTo(boosterHolder);

			booster_car = new BoosterSlot(BoosterTarget.car, car, activity)
				.Style("left:0.03sh;top:0.081sh;")
				.AppendTo(boosterHolder)
				as BoosterSlot;

			booster_pers = new BoosterSlot(BoosterTarget.character, car, activity)
				.Style("right:0.03sh;top:0.081sh;")
				.AppendTo(boosterHolder)
				as BoosterSlot;

			Label boosterTitle = new Label(new Unit(0.045f, SUnit.screenHeight), Font.TextAlign.center)
				.SetText(Localization.GetString("boosters.title"))
				.Style("width:100%;height:0.0526sh;top:-0.0105sh;color:#fff;")
				.AppendTo(boosterHolder)
				as Label;

			//Автоматическое скрытие и появление окна при открытии и закрытии окна с бустерами
			booster_car.onBoosterWindowTogled += BoosterWindowToggled;
			booster_pers.onBoosterWindowTogled += BoosterWindowToggled;
			if (!GameProgress.GetFlag(ProgressFlag.boostersUseAvailable))
			{
				boosterHolder.Hide();
			}
			else
			{
				//Проверка на существование бустера пассивом
				BoosterPack existedPack = ShopAction.GetExisted<BoosterPack>();

				// When a booster pack already exists, a banner is added at the bottom and both
				// slots are moved to 0.060 from the top so the banner fits under them.
				if (existedPack != null)
				{
					//+0.2.141 - Надпись о разрешении бустеров
					new BoosterPackBanner(existedPack).Style("bottom:0px;center:0px;")
						.AppendTo(boosterHolder);

					//Подвинуть вверх, чтобы открыть место рекламе под ними
					booster_car.top = new ScreenHeight(0.060f);
					booster_pers.top = new ScreenHeight(0.060f);

					//Подотступить от краёв, чтобы крайние векторы не прерывали текст
					booster_car.left = new ScreenHeight(0.030f);
					booster_pers.right = new ScreenHeight(0.030f);
				}
			}
		}

		/// <summary>
		/// Does nothing if no booster holder was created.
		/// </summary>
		public void UnlockBoosters()
		{
			if (boosterHolder != null)
			{
				boosterHolder.Show();
			}
		}
		#endregion

		#region Сложность
		/// <summary>
		/// Builds its own local picture and label, so SetDifficulty and UpdateRaceDesctiprion do
		/// not affect this block. Difficulty values 1 to 4 are handled; any other value leaves the
		/// label and picture empty.
		/// </summary>
		protected void CreateDifficultyHolder_Legasy(Car car, Activity activity, int overwriteDiff = -1)
		{
			// Scales the fade durations, giving 0.4 s for the back and 0.55 s for the splitter.
			float timeScale = 0.5f;

			StretchHorizontal difHolder = new StretchHorizontal(new Unit(0.12f, SUnit.screenHeight))
				.SetSprite(atlasShared["window.dialog.name.back"], new Unit(31))
				.Style("height:0.094sh;left:0.0sh;z-index:21;width:0.5921sh;bottom:0px;color:#fff0;")
				.Animate(0.8f * timeScale, new Color(UnityEngine.Color.white))
				.AppendTo(container)
				as StretchHorizontal;

			new StretchHorizontal(new Unit(0.12f, SUnit.screenHeight))
				.SetSprite(atlasShared["window.dialog.name.splitter"], new Unit(31))
				.Style("height:0.0039sh;width:0.5921sh;top:0px;color:#fff0;")
				.Animate(1.1f * timeScale, new Color(UnityEngine.Color.white))
				.AppendTo(difHolder);

			TexturedRect difPicture = new TexturedRect()
				.Style("left:0.066sh;bottom:0.004sh;")
				.AppendTo(difHolder)
				as TexturedRect;

			Label difLabel = new Label(new Unit(0.036f, SUnit.screenHeight), Font.TextAlign.center)
				.SetColorFilling()
				.Style("width:0.36sh;height:0.032sh;left:0px;top:0.003sh;")
				.AppendTo(difHolder)
				as Label;

			// -1 means no override, as in Description_Defficulty.
			int diff = activity.GetDifficulty(Car.selected);

			if (overwriteDiff != -1)
			{
				diff = overwriteDiff;
			}

			switch (diff)
			{
				//Non, E, Easy
				case 1:
					difLabel.SetText
					(
						Localization.GetString("activity.difficulty") + 
						" <* c:0f0;>" + Localization.GetString("activity.difficulty.easy") + 
						"</>"
					);
					difPicture.SetSprite(atlasMap["difficulty.easy"]);
				break;

				//N, Norm, Normal
				case 2:
					difLabel.SetText
					(
						Localization.GetString("activity.difficulty") + 
						" <* c:fff;>" + Localization.GetString("activity.difficulty.normal") + 
						"</>"
					);
					difPicture.SetSprite(atlasMap["difficulty.normal"]);
				break;

				//H, High, Hardre
				case 3:
					difLabel.SetText
					(
						Localization.GetString("activity.difficulty") + 
						" <* c:f70;>" + Localization.GetString("activity.difficulty.high") + 
						"</>"
					);
					difPicture.SetSprite(atlasMap["difficulty.hard"]);
				break;

				//R, Racer, Racer
				case 4:
					difLabel.SetText
					(
						Localization.GetString("activity.difficulty") + 
						" <* c:f00;>" + Localization.GetString("activity.difficulty.unreal") + 
						"</>"
					);
					difPicture.SetSprite(atlasMap["difficulty.unreal"]);
				break;
			}
		}
		#endregion

		#region Кнопка старта
		private BeginRaceButton startButton;

		/// <summary>
		/// The button is created hidden and fades in through the opening sequence. On click,
		/// startChecking can cancel; otherwise fuel is spent, startAction runs, then
		/// onActivityStarted, and the window is removed only if closeWindowAfterStart is true.
		/// </summary>
		protected void CreateStartButton(Activity activity, int fuelCost, System.Func<bool> startChecking, System.Action startAction, bool closeWindowAfterStart = true)
		{
			startButton = new BeginRaceButton(Localization.GetString("activity.action.startRace"), fuelCost, () => {
				if (!startChecking())
				{
					return;
				}

				//Если у игрока бустер Спонсор, стоимость сброшена до нуля. 0.3.22
				int fuelToSpent = fuelCost;
				// The cost becomes zero only when the character slot holds the economy_sponsor
				// booster; with cost 5 and 4 fuel, that booster lets the race start.
				BoosterSlot carBooster = booster_pers;
				if (carBooster != null && carBooster.currentBooster != null && carBooster.currentBooster.id == BoosterId.economy_sponsor)
				{
					fuelToSpent = 0;
				}

				// A cost exactly equal to the current fuel is enough.
				if (fuelToSpent <= PlayerState.fuel)
				{
					SoundManager.PlayIntarface("shared.race_start");

					//0.2.136 - Расход топлива
					PlayerState.DecrementFuel(fuelToSpent, activity);

					// startAction runs before onActivityStarted and before Remove, so it still
					// sees the open window.
					startAction();

					//0.2.120 - Вызов матода в сценарии обучения.
					if (onActivityStarted != null)
					{
						onActivityStarted();
					}

					//0.1.133 - Для некоторых окон закрытие происходит в условии.
					if (closeWindowAfterStart)
					{
						Remove();
					}
				}
				else
				{
					//Топлива не хватает
					FuelWindow.Open(() =>
					{
						// When fuel is short the window hides and the fuel window gets a callback
						// that shows it again when that window closes.
						Show();
					});

					Hide();
				}
			})
			.Hide()
			.SetName("startButton")
			.AppendTo(container)
			as BeginRaceButton;

			// The null checks here and below cover RemoveStartButton having run before the delayed
			// step or the exit animation.
			oppeningSequence
				.Add(0.2f, () =>
				{
					if (startButton == null)
					{
						return;
					}

					startButton.FadeIn(0.25f);
				});

			onDesapear += () =>
			{
				if (startButton == null)
				{
					return;
				}

				// Stops any running animation first so the slide down and fade are not overridden
				// by the entrance fade.
				startButton.StopAnimation(false).Animate
					(
						0.3f,
						new Bottom(-0.08f),
						new Color(1, 1, 1, 0)
					)
					.FadeOutChildrenRecursively(0.3f);
			};
		}

		protected void RemoveStartButton()
		{
			if (startButton == null)
			{
				return;
			}

			// Setting the field to null is what the opening and exit lambdas check, so both lines
			// are needed.
			startButton.Remove();
			startButton = null;
		}

		/// <summary>0.3.26 - Для многих активностей должна проверяться доступность машины. ПВП, spark, COOPKing,
		/// DBРейс. Только для пользовательских гонок.
		/// Для продвижеинических активностей уровни подбираются так, чтобы проходить на слабейших машинах.
		/// А нерекомендованная машина не выставляется.</summary>
		protected bool DefaultStartChecking()
		{
			//Выбран ли такой компонент, чтобы можно было проехать активность без нарушения правил.
			if (!region.CheckSelectedCarAvailable(activity))
			{
				new MessageBox(Localization.GetString("popup.car_not_allowed.title"), Localization.GetString("popup.car_not_allowed.text"));
				return false;
			}

			return true;
		}

		public void EnableStartButton()
		{
			// Requires CreateStartButton to have run and RemoveStartButton not to have run since,
			// because startButton is used without a null check.
			startButton.Disable(false);
		}

		public void DisableStartButton()
		{
			startButton.Disable(true);
		}

		private void BoosterWindowToggled(bool windowVisible)
		{
			// Hides the whole window while a booster selection window is visible and shows it
			// again when that window closes.
			if (windowVisible)
			{
				Hide();
			}
			else
			{
				Show();
			}
		}
		#endregion
	}
}
