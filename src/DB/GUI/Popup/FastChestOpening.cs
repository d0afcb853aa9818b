/*
 * Shows a popup that lets the player speed up the chest in one ChestSlot, either by paying gold or
 * by watching a rewarded video. The constructor builds the window, the artwork, the text and both
 * buttons. Every Update then refreshes the title countdown and enables or disables the video
 * button as an ad becomes ready or unavailable. The gold path charges the player and forces the
 * chest open. The video path grants the slot's time bonus once the video finishes. The temporary
 * popup atlas and the escape handler taken in the constructor are released in Remove.
 */
using System;
using System.Collections.Generic;
using DB.Chest;
using DB.Progress;
using LanteTra;
using LanteTra.UI;
using LanteTra.UI.Font;
using UnityEngine;
using Color = LanteTra.UI.Animations.Color;

namespace DB.GUI.Popup
{
	public class FastChestOpening : NotificatorBase
	{
		
		/// <summary>
		/// Orange purchase button whose label runs through Helpers.DescIconDrow_45, so icon tags in
		/// the localized cost text are drawn inline.
		/// </summary>
		public class GoldOpen: ButtonShared
		{
			public GoldOpen(int cost, Action tapAction): base(string.Empty, tapAction, TextureSprite.roundBig_Orange)
			{
				label.SetEmbedProcess(Helpers.DescIconDrow_45).SetFontSize(0.045f.screenHeight())
					.Style("top:0.0185sh;left:-0.0075sh;");
				SetLabelText(Localization.GetFormatetString("training.firstRndChest.buttonGold", cost));
				Style("width:0.40sh;");
			}

			/// <summary>
			/// UpdateTitleTimer calls this on every change of the delay, so the price is re-read
			/// from the slot rather than fixed at construction.
			/// </summary>
			public void SetCost(int cost)
			{
				SetLabelText(Localization.GetFormatetString("training.firstRndChest.buttonGold", cost));
			}
		}
		
		/// <summary>
		/// Green button with the "adv.video" icon placed at its right, used to trigger a rewarded
		/// video.
		/// </summary>
		public class Button_Blue_ADW: ButtonShared
		{
			private TexturedRect iconADW;

			public Button_Blue_ADW(string title, Action tapAction): base(title, tapAction, TextureSprite.roundBig_Green)
			{
				label.SetFontSize(0.045f.screenHeight()).Style("top:0.0185sh;left:-0.03sh;");
				SetLabelText(String.Format(Helpers.numberFormat, title));
				Style("width:0.28sh;");
			}

			protected override void CreateAdditionContent()
			{
				base.CreateAdditionContent();
				iconADW = new TexturedRect().SetSprite(Atlas.Get("shared")["adv.video"],
					SpriteSetMode.textureAndSize).Style("middle:0px;left:0.37sh;z-index:5;").AppendTo(this) as TexturedRect;
			}

			/// <summary>
			/// StopAnimation(false) halts any tint still running before the new 0.07 tint starts,
			/// so pressing darkens the icon and releasing restores white.
			/// </summary>
			protected override void HiglightOn()
			{
				base.HiglightOn();
				iconADW.StopAnimation(false).Animate(0.07f, new Color(UnityEngine.Color.black));
			}

			protected override void HiglightOff()
			{
				base.HiglightOff();
				iconADW.StopAnimation(false).Animate(0.07f, new Color(UnityEngine.Color.white));
			}
		}

		private Atlas atlas;
		private Label windowText;
		private Label advUnavailable;
		private Button_Blue_ADW advButton;
		private GoldOpen goldbutton;
		private ChestSlot chestSlot;

		/// <summary>
		/// The clamped delay last drawn. It starts at 0 and the clamped value is at least 1, so the
		/// first Update always draws the title and the buttons.
		/// </summary>
		private int lastDelay;
		/// <summary>
		/// Mirrors the ad button's enabled state. It starts false to match the Disable(true) in the
		/// constructor.
		/// </summary>
		private bool buttonEnabled;

		
		public FastChestOpening(ChestSlot chestSlot): base(Localization.GetString("training.firstRndChest.windowTitle"),  null, true)
		{
			this.chestSlot = chestSlot;
			windowBack.width = 1.15f.screenHeight();
			windowBack.height = 0.49f.screenHeight();
			SetTitleEmbed(EmbedProcedding);
			// Locked for the popup's lifetime and unlocked by name in Remove; EmbedProcedding also
			// reads sprites from it.
			atlas = Atlas.LockTemporary("texture/gui/atlas/popup/", "popup");
			new TexturedRect().SetSprite(atlas["rate.girl"], SpriteSetMode.textureAndSize).Style("bottom:0.003sh;left:-0.012sh;z-index:50;")
				.SetOuter(this).AppendTo(_container);

			windowText = new Label(0.043f.screenHeight(), TextAlign.left, TextVAlign.middle, null)
				.SetText(Localization.GetString("training.firstRndChest.windowText.1"))
				.Style("left:0.25sh;top:0.07sh;width:0.86sh;height:0.1842sh;").AppendTo(_container) as Label;
			
			advButton = new Button_Blue_ADW(Localization.GetFormatetString("training.firstRndChest.bottonAdv", this.chestSlot.advertisementBonus), AdvTap)
				.Style("top:0.38sh;left:0.685sh;width:0.450sh;").AppendTo(_container) as Button_Blue_ADW;
			
			goldbutton = new GoldOpen(chestSlot.openingPrice, GoldTap)
				.Style("top:0.38sh;left:0.24sh;width:0.450sh;").AppendTo(_container) as GoldOpen;
			
			// Starts disabled with the "unavailable" label shown, and Update flips both once a
			// video is ready.
			advButton.Disable(true);
			advUnavailable = new Label(0.035f.screenHeight(), TextAlign.right, TextVAlign.top)
				.SetText(Localization.GetString("popup.fuelAdvWindow.advUnavailable"))
				.Style("left:0.25sh;top:0.34sh;width:0.86sh;height:0.1842sh;color:#999;")
				.AppendTo(_container) as Label;
			
			// The handler only returns false, so the escape action does nothing to this popup;
			// Remove pops it again.
			LanteTra.Environment.current.PushEscapeAction(() => false);
		}
		
		/// <summary>
		/// Title embed handler: it reuses the child icon already named after the embed when the
		/// label rebuilds, instead of appending a new one each time. Only "clock" gets a sprite;
		/// any other name gets an empty AtlasSprite with offset 1.
		/// </summary>
		public void EmbedProcedding(TextEmbed embed)
		{
			var label = Label.currentRebuilding;
			var textIcon = (label[embed.name] as TexturedRect) ?? new TexturedRect().AppendTo(label).SetName(embed.name) as TexturedRect;
    		var sprite = new AtlasSprite();
    		var offset = 1f;
    		switch (embed.name)
    		{
    			case "clock": 
    				sprite = atlas["title.clock"];
    				offset = 1.9f;
    				break;
    		}
    		textIcon.SetSprite(sprite, SpriteSetMode.textureAndSize);
    		embed.finalProcessing = (e) => {
    			// Positioning is deferred until the text has laid out the embed. For "clock", top
    			// = y + (0.033·1.9 − sprite height)·screenHeight, which is 0.0627 screen heights
    			// minus the sprite height below the embed's y.
    			textIcon.top = new Unit(e.position.y + (0.033f * offset - sprite.height.value) * LanteTra.UI.GUI.screenHeight, SUnit.pixel);
	    		textIcon.left = new Unit(e.position.x, SUnit.pixel);
    			return;
    		};
    		// Reserves the sprite's width in the text flow so the following characters don't
    		// overlap the icon.
    		embed.width = sprite.width;
		}

		/// <summary>
		/// The price is read when the button is tapped. With price 50 and 30 gold, NeedMoreGold
		/// gets the shortfall of 20 and nothing is spent.
		/// </summary>
		private void GoldTap()
		{
			int price = chestSlot.openingPrice;
			if(price > PlayerState.gold)
			{
				new NeedMoreGold(price - PlayerState.gold, true);
				return;
			}
			
			PlayerState.AddGold(-price);
			chestSlot.ForcedOpen();
		}

		private void AdvTap()
		{
			// Does nothing when no video is ready, and only a finished view grants the bonus;
			// other results are ignored.
			if(DB.Advertisement.Advertisement.active.videoReady)
				DB.Advertisement.Advertisement.active.StartRewardedVideo((result) =>
			 {
				switch (result)
				{
					case DB.Advertisement.VideoViewResult.finished:
						Metrics.LogEvent("payment", new MetricEventParam[] { new MetricEventParam("advertisement", new MetricEventParam[] { new MetricEventParam("chest.open", "popup") }) });
						windowText.SetText(Localization.GetString("training.firstRndChest.windowText.2"));
						chestSlot.AdvTimeBonus();
						break;
				}
			});
		}

		/// <summary>
		/// Redraws the title and both button labels only when the whole-second delay changes.
		/// </summary>
		private void UpdateTitleTimer()
		{
			const string timerFormat = "training.firstRndChest.windowTitle";
			int openingDelay = chestSlot.openingDelay;
			// The delay is clamped so the countdown never shows zero or a negative time.
			if(openingDelay < 1) openingDelay = 1;
			if(lastDelay != openingDelay)
			{
				lastDelay = openingDelay;
				// Example: 3725 seconds gives hours 1 and remainder 125, so minutes 2 and seconds
				// 5.
				int hours = openingDelay / 3600;
				int minutesAll = openingDelay % 3600;
				int minutes = minutesAll / 60;
				int seconds = minutesAll % 60;
				goldbutton.SetCost(chestSlot.openingPrice);
				SetTitleText(Localization.GetFormatetString(timerFormat, hours, minutes, seconds));
				advButton.SetLabelText(Localization.GetFormatetString("training.firstRndChest.bottonAdv", chestSlot.advertisementBonus));
			}
		}

		public override void Update()
		{
			base.Update();
			UpdateTitleTimer();
			// State changes are applied only on a transition, so Disable, Show and Hide aren't
			// called on every frame.
			if(DB.Advertisement.Advertisement.active.videoReady)
			{
				if(!buttonEnabled)
				{
					buttonEnabled = true;  
					advButton.Disable(false);
					advUnavailable.Hide();
				}
			}else
			{
				if(buttonEnabled)
				{
					buttonEnabled = false;
					advButton.Disable(true);
					advUnavailable.Show();
				}
			}
		}

		public override void Remove()
		{
			LanteTra.Environment.current.PopEscapeAction();
			Atlas.UnlockTemporary("popup");
			base.Remove();
		}
	}
}
