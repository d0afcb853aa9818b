/*
 * Builds a popup that shows the player's fuel as a column of slots with a countdown marker, and
 * offers three ways to refill: spending gold, buying an unlimited-fuel store product, or watching
 * a rewarded video. The constructor lays out every element, then syncs the slot sprites and the
 * limited/unlimited panel with PlayerState and subscribes to its state changes. Update polls the
 * restore timer each frame but redraws only when the remaining seconds change. Open keeps at most
 * one window it created in the static current field, and Remove releases the atlas lock, runs the
 * onClose callback and unsubscribes.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using System;
using System.Collections.Generic;
using DB.Progress;
using DB.IAP;
using DB.Advertisement;
using DB.Game;
using DB.Game.Universal;
// using DB.Game.Controllers; (no such namespace in this version)
using LanteTra.UI;
using Localization = LanteTra.Localization;
using Rect = LanteTra.UI.Rect;
using Font = LanteTra.UI.Font;
using Animations = LanteTra.UI.Animations;

namespace DB.GUI {
	public class FuelWindow : WindowSimple {
		/// <summary>
		/// Set by Open and cleared in Remove, but only while it still points at the window being
		/// removed.
		/// </summary>
		static FuelWindow current;

		Atlas atlas;
		Panel[] fuelSlots;
		Element markerRect;
		Element limitedContainer;
		Element unlimitedContainer;

		Label timerLabel;
		Label adwLabel;
		Label unlimitedLabel;

		Action onClose;
		FreeFuel freeFuelButton;
		FullTankButton paidFuelButton;
		UnlimitedFuelButton unlimitedFuelButton;

		/// <summary>
		/// Layout metrics computed once in the constructor; UpdateFuelCount reuses them to place
		/// the marker next to the slots.
		/// </summary>
		float sh;
		int bottomOffset;
		int stepSize;
		int elemHeight;
		bool unlimitedFuel;

		public FuelWindow(Action onClose) {
			SetWindowHeight(new ScreenHeight(0.49f));

			// The lock is held for the window's whole life because UpdateFuelCount keeps reading
			// slot sprites from this atlas; Remove releases it with UnlockTemporary("popup").
			atlas = Atlas.LockTemporary("texture/gui/atlas/popup/", "popup");
			Element icon = new TexturedRect()
				.SetSprite(atlas["fuel.icon"], SpriteSetMode.textureAndSize)
				.Style("center:-0.56sh;top:0.12sh;")
				.AppendTo(container)
			;
			Element label = new Label(new Unit(0.05f, SUnit.screenHeight), Font.TextAlign.center, Font.TextVAlign.top)
				.SetText(Localization.GetString("popup.fuelWindow.fuel"))
				.Style("width:0.2sh;height:0.05sh;center:-0.576sh;top:0.29sh;")
				.AppendTo(container)
			;

			Element scaleElem = new StretchVertical(new Unit(0.0723f, SUnit.screenHeight))
				.SetSprite(atlas["fuel.scale"], new Unit(55f))
				.Style("center:-0.35sh;bottom:0.02sh;height:0.45sh;")
				.AppendTo(container)
			;
			AtlasSprite splitter = atlas["fuel.splitter"];
			new StretchVertical(new Unit(0.0078f, SUnit.screenHeight))
				.SetSprite(splitter, new Unit(6f))
				.Style("middle:0px;center:-0.7sh;height:0.33sh;")
				.AppendTo(container)
				;
			new StretchVertical(new Unit(0.0078f, SUnit.screenHeight))
				.SetSprite(splitter, new Unit(6f))
				.Style("middle:0px;center:0.7sh;height:0.33sh;")
				.AppendTo(container)
				;
			
			fuelSlots = new Panel[PlayerState.maxFuel];
			var slotEmpty = atlas["fuel.slot.empty"];
			var slotFull  = atlas["fuel.slot.full"];
			
			sh = LanteTra.UI.GUI.screenHeight;
			// Integer layout math, for example with sh=1000 and 6 slots: fullHeight=350,
			// stepSize=58, elemHeight=52, and the 2 leftover pixels are split so
			// bottomOffset=75+1=76. PlayerState.maxFuel must be positive or the division fails.
			int fullHeight = (int)(sh * 0.35f + 0.5f);
			stepSize = fullHeight / fuelSlots.Length;
			elemHeight = (int)(stepSize * 0.9f);
			bottomOffset = (int)(0.075f * sh) + (fullHeight - stepSize * fuelSlots.Length) / 2;
			for (int i = 0; i < fuelSlots.Length; i++) {
				Panel elem = new Panel(new Unit(0.0079f, SUnit.screenHeight))
					.SetSprite(slotEmpty, new Unit(6f))
					.AppendTo(container)
					as Panel
				;
				elem.center = new Unit(-0.42f, SUnit.screenHeight);
				// Slot i sits i steps above the bottom, so slot 0 is the lowest. The gap between
				// slots is stepSize minus elemHeight.
				elem.bottom = new Unit(bottomOffset + i * stepSize);
				elem.width  = new Unit(0.0631f, SUnit.screenHeight);
				elem.height = new Unit(elemHeight);

				fuelSlots[i] = elem;
			}

			// Starts hidden; UpdateFuelCount fades it in whenever the tank is not full.
			Element markerRect = this.markerRect = new Rect()
				.Style("width:0.26sh;height:0.053sh;center:-0.18sh;")
				.AppendTo(container)
				.Hide()
			;
			new TexturedRect()
				.SetSprite(atlas["fuel.marker"], SpriteSetMode.textureAndSize)
				.Style("top:0.015sh;left:0px;z-index:5;")
				.AppendTo(markerRect)
			;
			// This text is overwritten by the first Update in limited mode, because lastTimerValue
			// starts at -1 and the computed delta is never negative.
			timerLabel = new Label(new Unit(0.05f, SUnit.screenHeight), Font.TextAlign.left, Font.TextVAlign.top)
				.SetText("00:10:10")
				.Style("width:0.6sh;height:0.05sh;left:0.06sh;top:0.0px;")
				.AppendTo(markerRect)
				as Label
			;

			allowExcapeClose = true;
			this.onClose = onClose;

			// Both containers occupy the same area on the right. SwitchToLimited and
			// SwitchToUnlimited show exactly one of them.
			limitedContainer = new Rect()
				.Style("height:100%;width:0.66sh;center:0.34sh;")
				.AppendTo(container)
			;
			paidFuelButton = new FullTankButton(()=> {
				BuyFuel();
			})
				.Style("center:0px;middle:-0.16sh;")
				.AppendTo(limitedContainer)
				as FullTankButton
			;
			unlimitedFuelButton = new UnlimitedFuelButton(()=> {
				BuyUnlimited();
			})	
				.Style("center:0px;middle:-0.04sh;")
				.AppendTo(limitedContainer)
				as UnlimitedFuelButton
			;
			freeFuelButton = new FreeFuel()
				.Style("center:0px;middle:0.08sh;")
				.AppendTo(limitedContainer)
				as FreeFuel
			;
			adwLabel = new Label(new Unit(0.037f, SUnit.screenHeight), Font.TextAlign.center, Font.TextVAlign.top)
				.SetLineHeight(0.9f)
				.SetText(Localization.GetString("popup.fuelWindow.advText"))
				.Style("width:0.75sh;height:0.05sh;center:0px;bottom:0.045sh;color:#ccc;")
				.AppendTo(limitedContainer)
				as Label
			;


			unlimitedContainer = new Rect()
				.Style("height:100%;width:0.62sh;center:0.36sh;")
				.AppendTo(container)
			;
			unlimitedLabel = new Label(new Unit(0.05f, SUnit.screenHeight), Font.TextAlign.center, Font.TextVAlign.top)
				.SetLineHeight(0.9f)
				.SetText("")
				.Style("width:0.75sh;height:0.05sh;center:0px;top:0.19sh;color:#ccc;")
				.AppendTo(unlimitedContainer)
				as Label
			;
			
			// Both calls run before subscribing, so the window starts in step with the current
			// PlayerState. Later unlimited-fuel changes arrive through PlayerStateChanged.
			UpdateFuelCount();
			CheckUnlimitedFuel();
			PlayerState.onStateChange += PlayerStateChanged;
		}

		/// <summary>
		/// Removes any window an earlier Open call created before making a new one. Its Remove runs
		/// that window's own onClose.
		/// </summary>
		public static FuelWindow Open(Action onClose = null) {
			if(current != null) {
				current.Remove();
			}
			current = new FuelWindow(onClose);
			return current;
		}
		/// <summary>
		/// Only the unlimitedFuel state matters here; delta is ignored.
		/// </summary>
		void PlayerStateChanged(PlayerState.State state, int delta) {
			if(state == PlayerState.State.unlimitedFuel) {
				CheckUnlimitedFuel();
			}
		}
		void CheckUnlimitedFuel() {
			if(PlayerState.fuelUnlimited) {
				SwitchToUnlimited();
			} else {
				SwitchToLimited();
			}
		}
		/// <summary>
		/// The flag also makes Update skip all timer and slot work while fuel is unlimited.
		/// </summary>
		void SwitchToUnlimited() {
			unlimitedFuel = true;
			unlimitedContainer.Show();
			limitedContainer.Hide();
			unlimitedLabel.SetText(Localization.GetString("popup.fuelWindow.unlimTimer"));
		}
		void SwitchToLimited() {
			unlimitedFuel = false;
			unlimitedContainer.Hide();
			limitedContainer.Show();
		}

		/// <summary>
		/// The 50-gold price is hard-coded here and in FullTankButton's "50" label. If the player
		/// has 30 gold, NeedMoreGold is told the shortfall of 20.
		/// </summary>
		void BuyFuel() {
			if(PlayerState.gold >= 50) {
				Metrics.LogEvent("res.fuel.restore", new MetricEventParam[] { new MetricEventParam("gold", 50) });
				PlayerState.AddFuel(PlayerState.maxFuel);
				PlayerState.AddGold(-50);
				UpdateFuelCount();
			} else {
				new Popup.NeedMoreGold(50 - PlayerState.gold, true);
			}
		}

		/// <summary>
		/// The callback only refreshes the slots. The switch to the unlimited panel happens through
		/// PlayerStateChanged when PlayerState reports the unlimitedFuel state.
		/// </summary>
		void BuyUnlimited() {
			StoreProduct product = StoreManager.GetProductByName("Premium.FuelUnlimited");
			product.BuyRequest(()=> {
				UpdateFuelCount();
			});
		}

		int lastFuelCount = -1;
		void UpdateFuelCount() {
			int fuelCount = PlayerState.fuel;
			if(lastFuelCount == fuelCount) return;

			var slotEmpty = atlas["fuel.slot.empty"];
			var slotFull  = atlas["fuel.slot.full"];
			for(int i = 0; i < fuelSlots.Length; i++) {
				Panel elem = fuelSlots[i];
				// Slots below the fuel count are full. For example, fuel 3 fills slots 0, 1 and 2.
				if(i >= fuelCount) {
					elem.SetSprite(slotEmpty, new Unit(6f));
				} else {
					elem.SetSprite(slotFull, new Unit(6f));
				}
			}
			// On a full tank the marker fades out with a zeroed timer, and the gold refill is
			// disabled because it would add nothing.
			if(fuelCount >= fuelSlots.Length) {
				if(markerRect.realVisible) {
					const float fadeTime = 0.5f;
					markerRect.FadeOutRecursively(fadeTime);
					timerLabel.SetText("00:00:00");
				}

				if(!paidFuelButton.isDisabled) {
					paidFuelButton.Disable(true);
				}
			}
			else {
				if(!markerRect.realVisible) {
					markerRect.FadeInRecursively(0.5f);
				}
				// Places the marker beside the first empty slot. With sh=1000, stepSize 70,
				// elemHeight 63, bottomOffset 75 and fuel 2, the result is 75+140+31-23=223
				// pixels.
				markerRect.bottom = new Unit(bottomOffset + fuelCount * stepSize + elemHeight/2 - 0.023f*sh);
				if(paidFuelButton.isDisabled) {
					paidFuelButton.Disable(false);
				}
			}
		}

		int lastTimerValue = -1;
		bool lastFreeAvailable = true;
		/// <summary>
		/// base.Update may remove the window, so the removed check comes right after it.
		/// </summary>
		public override void Update() {
			base.Update();
			if(removed) return;
			if(unlimitedFuel) {
				return;
			}
			// Seconds until the next fuel restore, clamped at zero. Redrawing only on change
			// limits the work below to about once per second, and it also refreshes the slots as
			// fuel comes back.
			int restoreDelta = PlayerState.fuelRestore - LanteTra.Application.localTime;
			if(restoreDelta < 0) restoreDelta = 0;
			if(lastTimerValue == restoreDelta) {
				return;
			}
			UpdateFuelCount();
			lastTimerValue = restoreDelta;
			// The hours field is always "00". For example, restoreDelta 125 shows "00:02:05".
			timerLabel.SetText(string.Format("00:{0}:{1}", (restoreDelta/60).ToString("00"), (restoreDelta%60).ToString("00")));

			// lastFreeAvailable starts true to match the advText set in the constructor, so the
			// label text changes only on a transition. Holding Left Shift also reports the button
			// as disabled.
			if(freeFuelButton.buttonDesabled) {
				if(lastFreeAvailable) {
					lastFreeAvailable = false;
					adwLabel.SetText(Localization.GetString("popup.fuelWindow.advUnavailable"));
				}
			} else {
				if(!lastFreeAvailable) {
					lastFreeAvailable = true;
					adwLabel.SetText(Localization.GetString("popup.fuelWindow.advText"));
				}
			}
		}
		/// <summary>
		/// Calling this a second time throws. The callback runs before base.Remove, while the
		/// window is still attached.
		/// </summary>
		public override void Remove() {
			if (removed)
				throw new Exception("fuel widtow alredy closed");
			Atlas.UnlockTemporary("popup");
			if(current == this) {
				current = null;
			}
			if(onClose != null) onClose();
			PlayerState.onStateChange -= PlayerStateChanged;
			base.Remove();
		}

		/// <summary>
		/// Rewarded-video button that grants one fuel after a fully watched video.
		/// </summary>
		public class FreeFuel : ButtonShared {
			TexturedRect iconSilver;

			public FreeFuel() : base(string.Empty, TapAction, TextureSprite.roundBig_Blue) {
				SetLabelText(Localization.GetString("popup.fuelWindow.advButton"));
				height = new Unit(0.1276f, SUnit.screenHeight);
				label.Style("width:0.46sh;left:0.01sh;top:0.03sh;");
				label.SetFontSize(new Unit(0.050f, SUnit.screenHeight));
				width = new Percent(100f);
			}
			/// <summary>
			/// Does nothing if no video is ready. The reward is granted only for a finished view
			/// and is deferred with ExecuteAfterUpdate instead of running inside the video
			/// callback.
			/// </summary>
			static void TapAction() {
				if(!DB.Advertisement.Advertisement.active.videoReady) return;
				DB.Advertisement.Advertisement.active.StartRewardedVideo((VideoViewResult result)=> {
					if(result == VideoViewResult.finished) {
						LanteTra.Application.ExecuteAfterUpdate(ViewSuccess);
					}
				});
			}
			/// <summary>
			/// Both metric events record the fuel count from before the unit is added.
			/// </summary>
			static void ViewSuccess() {
				Metrics.LogEvent("res.fuel.restore", new MetricEventParam[] {
					new MetricEventParam("advertisement", new MetricEventParam[] { new MetricEventParam("fuel", PlayerState.fuel) })
				});
				Metrics.LogEvent("payment", new MetricEventParam[] {
					new MetricEventParam("advertisement", new MetricEventParam[] { new MetricEventParam("fuel.restore", PlayerState.fuel) })
				});
				PlayerState.AddFuel(1);
			}

			/// <summary>
			/// HiglightOn and HiglightOff animate the icon created here, so they depend on it
			/// existing.
			/// </summary>
			protected override void CreateAdditionContent() {
				base.CreateAdditionContent();
				iconSilver = new TexturedRect()
					.SetSprite(Atlas.Get("shared")["adv.video"], SpriteSetMode.textureAndSize)
					.Style("middle:0px;left:0.50sh;z-index:5;")
					.AppendTo(this)
					as TexturedRect
				;
			}

			protected override void HiglightOn() {
				base.HiglightOn();
				iconSilver.StopAnimation().Animate(0.07f, new Animations.Color(Color.black));
			}

			protected override void HiglightOff() {
				base.HiglightOff();
				iconSilver.StopAnimation().Animate(0.07f, new Animations.Color(Color.white));
			}

			bool _desabled = false;
			public bool buttonDesabled {
				get { return _desabled || Input.GetKey(KeyCode.LeftShift); }
			}
			/// <summary>
			/// Mirrors ad readiness into Disable, calling it only when readiness flips.
			/// </summary>
			public override void Update() {
				base.Update();

				if(DB.Advertisement.Advertisement.active.videoReady) {
					if(_desabled) {
						_desabled = false;
						Disable(false);
					}
				} else {
					if(!_desabled) {
						_desabled = true;
						Disable(true);
					}
				}
			}
		}

		/// <summary>
		/// Orange gold-refill button with a gold icon and a "50" price label that dim during
		/// highlight.
		/// </summary>
		public class FullTankButton : ButtonShared {
			TexturedRect iconSilver;
			Label goldPrice;
			Color goldColor;
			public FullTankButton(Action tapAction) : base(string.Empty, tapAction, TextureSprite.roundBig_Orange) {
				SetLabelText(Localization.GetString("popup.fuelWindow.fullButton"));
				height = new Unit(0.1276f, SUnit.screenHeight);
				label.Style("width:0.46sh;left:0.01sh;top:0.03sh;");
				label.SetFontSize(new Unit(0.050f, SUnit.screenHeight));
				width = new Percent(100f);
			}

			protected override void CreateAdditionContent() {
				base.CreateAdditionContent();
				iconSilver = new TexturedRect()
					.SetSprite(Atlas.Get("shared")["icon.gold.45"], SpriteSetMode.textureAndSize)
					.Style("middle:0px;left:0.46sh;z-index:5;")
					.AppendTo(this)
					as TexturedRect
				;
				goldPrice = new Label(new Unit(0.05f, SUnit.screenHeight), Font.TextAlign.left, Font.TextVAlign.top)
					.SetText("50")
					.Style("width:0.23sh;left:0.53sh;top:0.03sh;color:#f8cb43;")
					.AppendTo(this)
					as Label
				;
				// Captures the label's starting colour so HiglightOff can return to it.
				goldColor = goldPrice.color;
			}

			protected override void HiglightOn() {
				base.HiglightOn();
				iconSilver.StopAnimation().Animate(0.07f, new Animations.Color(Color.black));
				goldPrice.StopAnimation().Animate(0.07f, new Animations.Color(Color.black));
			}

			protected override void HiglightOff() {
				base.HiglightOff();
				iconSilver.StopAnimation().Animate(0.07f, new Animations.Color(Color.white));
				goldPrice.StopAnimation().Animate(0.07f, new Animations.Color(goldColor));
			}

			/// <summary>
			/// Greys the price text and desaturates the icon when disabled, and restores the gold
			/// colour and plain rendering when enabled.
			/// </summary>
			public override ButtonShared Disable(bool disabled) {
				if(disabled) {
					goldPrice.Style("color:#777;");
					iconSilver.Render_Correction(RMode_Correction.saturation).saturation = 0f;
					iconSilver.color = new Color(0.7f, 0.7f, 0.7f);
				} else {
					goldPrice.Style("color:#f8cb43;");
					iconSilver.Render_Correction(RMode_Correction.disabled);
					iconSilver.color = Color.white;
				}
				return base.Disable(disabled);
			}
		}

		/// <summary>
		/// Green store button whose price comes from the store product metadata once the store has
		/// initialized.
		/// </summary>
		public class UnlimitedFuelButton : ButtonShared {
			Label storePrice;
			Color goldColor;

			public UnlimitedFuelButton(Action tapAction) : base(string.Empty, tapAction, TextureSprite.roundBig_Green) {
				SetLabelText(Localization.GetString("popup.fuelWindow.unlimButton"));
				height = new Unit(0.1276f, SUnit.screenHeight);
				width = new Percent(100f);

				// If ProcessProducts returns false, the button stays disabled and shows loading
				// text. A success callback later fills in the localized price and currency and
				// enables it.
				bool withProducts = false;
				withProducts = StoreManager.ProcessProducts((StoreInitializationState state)=> {
					if(state == StoreInitializationState.success) {
						StoreProduct product = StoreManager.GetProductByName("Premium.FuelUnlimited");
						ProductMetadata metadata = product.definition.metadata;

						storePrice.SetText(string.Format("{0} {1}", metadata.localizedPrice, metadata.isoCurrencyCode));
						Disable(false);
					}
				});
				if(!withProducts) {
					Disable(true);
				}
			}

			protected override void CreateAdditionContent() {
				base.CreateAdditionContent();
				storePrice = new Label(new Unit(0.05f, SUnit.screenHeight), Font.TextAlign.left, Font.TextVAlign.top)
					.Style("width:0.23sh;left:0.49sh;top:0.03sh;color:#f8cb43;")
					.AppendTo(this)
					as Label
				;
				goldColor = storePrice.color;
			}

			protected override void HiglightOn() {
				base.HiglightOn();
				storePrice.StopAnimation().Animate(0.07f, new Animations.Color(Color.black));
			}

			protected override void HiglightOff() {
				base.HiglightOff();
				storePrice.StopAnimation().Animate(0.07f, new Animations.Color(goldColor));
			}

			/// <summary>
			/// The disabled state swaps in the shop-loading text at a smaller, full-width font and
			/// hides the price. Enabling restores the normal label and the price.
			/// </summary>
			public override ButtonShared Disable(bool disabled) {
				if(disabled) {
					label.SetFontSize(new Unit(0.040f, SUnit.screenHeight)).Style("left:0.00sh;top:0.039sh;width:100%;");
					SetLabelText(Localization.GetString("actions.common.loadShopData"));
					storePrice.Hide();
				} else {
					label.SetFontSize(new Unit(0.050f, SUnit.screenHeight)).Style("left:0.01sh;top:0.03sh;width:0.46sh;");
					SetLabelText(Localization.GetString("popup.fuelWindow.unlimButton"));
					storePrice.Show();
				}
				return base.Disable(disabled);
			}
		}
	}
}
