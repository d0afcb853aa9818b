/*
 * Base for race pop-up notifications that show a localized title, a bonus line with inline icons,
 * glows and a particle burst; subclasses supply only the type, title and bonus text. Only one is
 * current at a time. A new notification slides the previous one down and fades it, then appears
 * 0.15 s later; with no previous one it appears after the current update. Update fades it after
 * 0.8 s of life and removes it after 2.1 s. Prepare must run before any notification is built,
 * since Glow and Particles read what it loads.
 */
using System;
using LanteTra;
using LanteTra.UI;
using LanteTra.UI.Font;
using UnityEngine;
using Animations = LanteTra.UI.Animations;
using Object = UnityEngine.Object;
using Color = UnityEngine.Color;
using Material = UnityEngine.Material;
using Texture = UnityEngine.Texture;
using Vector2 = UnityEngine.Vector2;


namespace DB.GUI.Race.Notification
{
	public abstract class _BaseNotification : LanteTra.UI.Rect
	{
		/// <summary>
		/// The newest notification on screen; Remove clears it only if it still refers to the
		/// instance being removed.
		/// </summary>
		private static _BaseNotification current;

		protected abstract NotificationType notificationType { get; }
		protected abstract string title { get; }
		protected abstract string bonus { get; }

		public static Atlas notificationAtlas { get; private set; }

		protected ActionSequence actionSec;
		private float lifeTime;

		/// <summary>
		/// Lifetime of the particle burst, in seconds.
		/// </summary>
		public const float animationDelay = 1.0f;

		protected bool disapeared = false;

		private Element titleHolder;
		private Label titleLabel;
		private Glow titleGlow;

		private Element bonusHolder;
		private Label bonusLabel;
		private Glow bonusGlow;
		private TexturedRect bonusIcon;

		private Particles particles;

		private Color titleShadow = new Color(0.023f, 0.117f, 0.231f);
		private Vector2 titleShadowOffset = new Vector2(-2f, 2f);
		private Color bonusShadow = new Color(0.047f, 0.098f, 0.16f);
		private Vector2 bonusShadowOffset = new Vector2(-4f, 4f);

		protected static Texture animTexture;
		protected static SpriteClip greenClip;
		protected static SpriteClip blueClip;
		protected static SpriteClip redClip;


		/// <summary>
		/// Appear is deferred and builds the elements, so title and bonus are read only after the
		/// subclass constructor has set its fields.
		/// </summary>
		public _BaseNotification()
		{
			Style("width:1.2sh;height:0.22sh;center:0px;top:0.11sh;")
				.AppendToRoot();

			Hide();

			if (current != null)
			{
				current.SlideDown();
				// The 0.15 s wait matches the previous notification's slide.
				new Timer(0.15f, Appear, "_BaseNotification.Constructor");
			}
			else
			{
				LanteTra.Application.ExecuteAfterUpdate(Appear);
			}

			current = this;
		}

		private void CreateTitle()
		{
			titleHolder = new LanteTra.UI.Rect()
				.Style("width:0px;height:0px;center:0px;top:0.0789sh;z-index:20;")
				.AppendTo(this);
			
			titleLabel = new Label(LanteTra.UI.Font.Font.Get("RaceNotification"), new ScreenHeight(0.072f), TextAlign.center, TextVAlign.top)
				.SetText(title)
				.SetColorFilling(Color.white, new Color(0.55f, 0.75f, 0.98f), FontColorFilling.verticalGradient)
				.SDF_Effect_DropShadow(titleShadow, 0.2f, 0.1f, titleShadowOffset)
				.Render_VertexProcessing(RMode_VetrexProcess.morphMatrix)
				.SetMatrixMeshModif(new Vector4(0,0,-0.16f,0))
				.Style("width:1.20sh;height:0.0658sh;center:0px;middle:0px;color:#fff0;")
				.AppendTo(titleHolder)
				.SetOuter(root)
				.Hide() as Label;

			Glow.SptiteType titleGlowSpriteType = Glow.SptiteType.positive;
			if (notificationType == NotificationType.negative)
			{
				titleGlowSpriteType = Glow.SptiteType.negative;
			}
			// The title glow is red for negative notifications and green otherwise.
			titleGlow = new Glow(this, titleGlowSpriteType, 1.0f).Style("top:-0.007sh;") as Glow;
		}
		private void ApearTitle()
		{
			Color shadow = titleShadow;
			shadow.a = 0;

			titleLabel.Show().Animate(0.3f, new Animations.Label.Shadow(shadow, 0.2f, 0.1f, titleShadowOffset, titleShadow, 0.2f, 0.1f, titleShadowOffset),
				new LanteTra.UI.Animations.Color(Color.white));	

			titleHolder.Animate(0.3f, new Animations.Scale(new Vector2(1.25f,1.25f), Vector2.one));
			titleGlow.Appear();
		}

		private void CreateBonus()
		{
			bonusHolder = new LanteTra.UI.Rect()
				.Style("width:0px;height:0px;center:0px;top:0.172sh;z-index:20;")
				.AppendTo(this);
			
			// SetEmbedProcess sends each embed in the bonus text to BonusIconEmbed, which renders
			// it as an icon.
			bonusLabel = new Label(new ScreenHeight(0.06f), TextAlign.center, TextVAlign.top)
				.SetText(bonus)
				.SDF_SetThreshold(0.1f,0.4f)
				.SetEmbedProcess(BonusIconEmbed)
				.SetColorFilling(new Color(1f, 0.933f, 0.38f), new Color(1.0f, 0.956f, 0.905f), FontColorFilling.verticalGradient)
				.SDF_Effect_DropShadow(bonusShadow, 0.4f, 0.1f, bonusShadowOffset)
				.Style("width:0.90sh;height:0.0658sh;center:0px;middle:0px;color:#fff0;")
				.AppendTo(bonusHolder)
				.SetOuter(root)
				.Hide() as Label;
			
			bonusGlow = new Glow(this, Glow.SptiteType.bonus, 0.85f).Style("top:0.093sh;") as Glow;

			bonusIcon = new TexturedRect().AppendTo(bonusLabel).Style("color:#fff0;").SetOuter(root) as TexturedRect;
		}

		/// <summary>
		/// Loads the sprite named "icon." plus the embed's name and reserves its width in the text.
		/// Once layout is done, it places bonusIcon at the embed's position, raised by 0.008 of the
		/// screen height.
		/// </summary>
		private void BonusIconEmbed(TextEmbed embed)
		{
			Label parentLabel = Label.currentRebuilding;

			AtlasSprite sprite = notificationAtlas["icon." + embed.name];

			bonusIcon.SetSprite(sprite, SpriteSetMode.textureAndSize);

			embed.finalProcessing = e =>
			{
				bonusIcon.top = new Unit(e.position.y - 0.008f * LanteTra.UI.GUI.screenHeight, SUnit.pixel);
				bonusIcon.left = new Unit(e.position.x, SUnit.pixel);
			};

			embed.width = sprite.width;
		}
		private void ApearBonus()
		{
			// The bonus line starts 0.1 s after the title.
			new Timer(0.1f, () =>
			{
				bonusGlow.Appear();

				Color shadow = bonusShadow;
				shadow.a = 0;

				bonusLabel.Show().Animate(0.3f, new Animations.Label.Shadow(shadow, 0.4f, 0.1f, bonusShadowOffset, bonusShadow, 0.4f, 0.1f, bonusShadowOffset),
					new LanteTra.UI.Animations.Color(Color.white));

				bonusHolder.Animate(0.3f, new Animations.Scale(new Vector2(1.4f, 1.2f), Vector2.one));

				bonusIcon.Animate(0.3f, new LanteTra.UI.Animations.Color(Color.white));
			}, "Race.Notification.ApearBonus");
		}

		private void CreateParticles()
		{
			particles = new Particles(this, notificationType);
		}
		public void ApearParticles()
		{
		}


		protected virtual void Appear()
		{
			// A notification that is replaced before it appears never builds its elements.
			if (disapeared)
			{
				return;
			}
			CreateTitle();
			CreateBonus();
			CreateParticles();
			Show();
			ApearTitle();
			ApearBonus();
		}
		protected virtual void Disappear()
		{
			if (disapeared)
			{
				return;
			}
			disapeared = true;

			// If Appear has not run, nothing was built, so only the flag is set.
			if (titleLabel == null)
			{
				return;
			}

			bonusIcon.FadeOut(0.35f);
			bonusLabel.Animate(0.35f, new LanteTra.UI.Animations.Color(new Color(1, 1, 1, 0)),
				new Animations.Label.Shadow(bonusShadow, 0.4f, 0.1f, bonusShadowOffset, 
				bonusShadow*new Color(1,1,1,0), 0.4f, 0.1f, bonusShadowOffset));

			titleLabel.Animate(0.35f, new LanteTra.UI.Animations.Color(new Color(1, 1, 1, 0)),
			new Animations.Label.Shadow(titleShadow, 0.2f, 0.1f, titleShadowOffset,
				titleShadow * new Color(1, 1, 1, 0), 0.2f, 0.1f, titleShadowOffset));
		}
		protected virtual void SlideDown()
		{
			Animate(0.15f,new Animations.Top(0.46f));
			Disappear();
		}

		private void ItemAdded()
		{

		}

		public override void Update()
		{
			base.Update();

			lifeTime += Time.deltaTime;

			// Fade-out starts once lifeTime passes 0.8 s and lasts 0.35 s; removal follows after
			// 2.1 s.
			if (lifeTime > 0.8f && !disapeared)
			{
				Disappear();
			}

			if (lifeTime > 2.1f)
			{
				Remove();
			}
		}

		public override void Remove()
		{
			if (current == this)
			{
				current = null;
			}

			base.Remove();
		}

		public static void Prepare()
		{
			notificationAtlas = Atlas.LockTemporary("texture/gui/atlas/raceNotification/", "raceNotification");

			Particles.Prepare();
		}

		public static void Release()
		{
			Atlas.UnlockTemporary("raceNotification");
			Particles.Release();
		}
	}
}
