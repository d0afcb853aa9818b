/*
 * Builds a popup for restoring tickets, with a gauge of filled ticket slots and a restore
 * countdown on the left, and a gold-priced refill button and a rewarded-video button on the right.
 * The static current field tracks one window, and Open removes the previous window before it
 * builds a new one. The constructor locks the "popup" atlas. Remove unlocks it, clears current and
 * invokes the onClose callback. Each frame, Update enables or disables the paid button depending
 * on whether tickets are at their maximum, and swaps the advert caption when the video button
 * becomes unavailable.
 */
using DB.IAP;
using DB.Online;
using LanteTra.UI;
using LanteTra.UI.Animations;
using System;
using UnityEngine;
using Application = LanteTra.Application;
using Color = UnityEngine.Color;
using Font = LanteTra.UI.Font;
using Localization = LanteTra.Localization;
using Rect = LanteTra.UI.Rect;

namespace DB.GUI {
	public class TicketWindow: WindowSimple {
		/// <summary>
		/// The window created by the latest Open call; Remove resets it to null only when it still
		/// points at the window being removed.
		/// </summary>
		private static TicketWindow current;
		private Atlas atlas;
		/// <summary>
		/// Button that plays a rewarded video and grants one ticket when the video is watched to
		/// the end; its Update disables it while no video is ready.
		/// </summary>
		public class FreeTicket: ButtonShared {
			TexturedRect iconSilver;
			protected override void CreateAdditionContent() {
				base.CreateAdditionContent();
				iconSilver = new TexturedRect()
					.SetSprite(Atlas.Get("shared")["adv.video"], SpriteSetMode.textureAndSize)
					.Style("middle:0px;left:0.50sh;z-index:5;")
					.AppendTo(this) as TexturedRect;
			}
			/// <summary>
			/// Tints the icon black over 0.07 s while the button is highlighted;
			/// StopAnimation(false) first cancels any unfinished tint so the new one starts from
			/// the current colour.
			/// </summary>
			protected override void HiglightOn() {
				base.HiglightOn();
				iconSilver.StopAnimation(false)
					.Animate(0.07f, new LanteTra.UI.Animations.Color(Color.black));
			}
			protected override void HiglightOff() {
				base.HiglightOff();
				iconSilver.StopAnimation(false)
					.Animate(0.07f, new LanteTra.UI.Animations.Color(Color.white));
			}
			/// <summary>
			/// The base receives an empty caption, and the localized text, size and label layout
			/// are applied afterwards.
			/// </summary>
			public FreeTicket(): base(
				string.Empty,
				TapAction,
				TextureSprite.roundBig_Blue
			) {
				SetLabelText(Localization.GetString("popup.fuelWindow.advButton"));
			    height = 0.1276f.sh();
			    label.Style("width:0.46sh;left:0.01sh;top:0.03sh;");
				label.SetFontSize(0.05f.sh());
				width = 100.percent();
			}
			static void TapAction() {
				// When no video is ready, a tap does nothing.
				if (Advertisement.Advertisement.active.videoReady) {
					Advertisement.Advertisement
						.active
						.StartRewardedVideo(result => {
							// Only a finished view is rewarded; the grant is deferred with
							// ExecuteAfterUpdate instead of running inside the advertisement
							// callback.
							if (result == Advertisement.VideoViewResult.finished) {
								Application.ExecuteAfterUpdate(ViewSuccess);
							}
						});
				}
			}
			static void ViewSuccess() {
				// Both metric events log NetworkPlayer.tickets before RestoreTickets runs, so they
				// record the count prior to the restore.
				Metrics.LogEvent("res.tickets.restore",
					new MetricEventParam(
						"advertisement",
						new MetricEventParam("tickets", NetworkPlayer.tickets)
					));
				Metrics.LogEvent("payment",
					new MetricEventParam(
						"advertisement",
						new MetricEventParam(
							"tickets.restore",
							NetworkPlayer.tickets
						)
					));
				// Restores a single ticket with no completion callback.
				NetworkPlayer.RestoreTickets(1, null);
			}
			private bool _desabled;

			/// <summary>
			/// True while no video is ready or while Left Shift is held; TicketWindow.Update reads
			/// it to choose the advert caption.
			/// </summary>
			public bool buttonDesabled {
				get {
					return _desabled || Input.GetKey(KeyCode.LeftShift);
				}
			}

			/// <summary>
			/// _desabled remembers the last applied state, so Disable is called only when video
			/// readiness changes, not every frame.
			/// </summary>
			public override void Update() {
				base.Update();
				if (Advertisement.Advertisement.active.videoReady) {
					if (_desabled) {
						_desabled = false;
						Disable(false);
					}
				}
				else {
					if (!_desabled) {
						_desabled = true;
						Disable(true);
					}
				}
			}
		}
		/// <summary>
		/// Full-refill button showing a gold icon and a price; the owner supplies the tap action,
		/// which TicketWindow sets to BuyFuel.
		/// </summary>
		public class FullTankButton : ButtonShared {
			TexturedRect iconSilver;
			Label goldPrice;
			Color goldColor;

			public FullTankButton(Action tapAction):
				base(
					string.Empty,
					tapAction,
					TextureSprite.roundBig_Orange
				) {
				SetLabelText(Localization.GetString("popup.fuelWindow.fullButton"));
			    height = 0.1276f.sh();
				label.Style("width:0.46sh;left:0.01sh;top:0.03sh;");
				label.SetFontSize(0.05f.sh());
				width = 100.percent();
			}

			protected override void CreateAdditionContent() {
				base.CreateAdditionContent();
				iconSilver = new TexturedRect()
						.SetSprite(Atlas.Get("shared")["icon.gold.45"], SpriteSetMode.textureAndSize)
						.Style("middle:0px;left:0.46sh;z-index:5;")
						.AppendTo(this) as TexturedRect;
				// The price text is fixed at "50", the same value as the cost constant in BuyFuel.
				goldPrice = new Label(
						0.05f.sh(),
						Font.TextAlign.left,
						Font.TextVAlign.top
					)
					.SetText("50", false)
					.Style("width:0.23sh;left:0.53sh;top:0.03sh;color:#f8cb43;")
				    .AppendTo(this) as Label;
				// Keeps the price label's styled colour so HiglightOff can restore it instead of
				// white.
				goldColor = goldPrice.color;
			}

			protected override void HiglightOn() {
				base.HiglightOn();
				iconSilver.StopAnimation(false)
					.Animate(0.07f, new LanteTra.UI.Animations.Color(Color.black));
				goldPrice.StopAnimation(false)
					.Animate(0.07f, new LanteTra.UI.Animations.Color(Color.black));
				
			}

			protected override void HiglightOff() {
				base.HiglightOff();
				iconSilver.StopAnimation(false)
					.Animate(0.07f, new LanteTra.UI.Animations.Color(Color.white));
				goldPrice.StopAnimation(false)
					.Animate(0.07f, new LanteTra.UI.Animations.Color(goldColor));
			}

			/// <summary>
			/// When disabled, the price turns grey and the icon is fully desaturated and dimmed to
			/// 0.7; when enabled, the price colour and white icon are restored before the base
			/// applies its own disabled handling.
			/// </summary>
			public override ButtonShared Disable(bool disabled) {
				if (disabled) {
					goldPrice.Style("color:#777;");
					iconSilver
						.Render_Correction(RMode_Correction.saturation)
						.saturation = 0;
					iconSilver.color = new Color(0.7f, 0.7f, 0.7f);
				} else {
					goldPrice.Style("color:#f8cb43;");
					iconSilver
						.Render_Correction(RMode_Correction.disabled);
					iconSilver.color = Color.white;
				}
				return base.Disable(disabled);
			}
		}
		/// <summary>
		/// Button showing the store price of "Premium.FuelUnlimited"; it displays a loading caption
		/// while disabled and is enabled once the store reports success.
		/// </summary>
		public class UnlimitedFuelButton : ButtonShared {
			Label storePrice;
			Color goldColor;

			public UnlimitedFuelButton(Action tapAction):
				base(
					string.Empty,
					tapAction,
					TextureSprite.roundBig_Green
				) {
				SetLabelText(Localization.GetString("popup.fuelWindow.unlimButton"));
			    height = 0.1276f.sh();
				width = 100.percent();
				bool inited = false;
				// If ProcessProducts returns false, the button starts disabled; the callback
				// enables it only when the state is success.
				inited = StoreManager.ProcessProducts(
					state => {
						if (state == StoreInitializationState.success) {
							var spd = StoreManager.GetProductByName(
								"Premium.FuelUnlimited"
							);
							var md = spd.definition.metadata;
							// Formats the price as localized price, a space and the ISO code, e.g.
							// "4.99 USD".
							storePrice.SetText(
								string.Format(
									"{0} {1}",
									md.localizedPrice,
									md.isoCurrencyCode
								),
								false
							);
							Disable(false);
						}
					}
				);
				if (!inited) {
					Disable(true);
				}
			}

			protected override void CreateAdditionContent() {
				base.CreateAdditionContent();
				storePrice = new Label(
						0.05f.sh(),
						Font.TextAlign.left,
						Font.TextVAlign.top
					)
					.Style("width:0.23sh;left:0.49sh;top:0.03sh;color:#f8cb43;")
					.AppendTo(this) as Label;
				goldColor = storePrice.color;
			}

			protected override void HiglightOn() {
				base.HiglightOn();
				storePrice.StopAnimation(false)
					.Animate(0.07f, new LanteTra.UI.Animations.Color(Color.black));
				
			}

			protected override void HiglightOff() {
				base.HiglightOff();
				storePrice.StopAnimation(false)
					.Animate(0.07f, new LanteTra.UI.Animations.Color(goldColor));
			}

			/// <summary>
			/// The disabled layout uses a smaller, full-width loading caption and hides the price;
			/// the enabled layout restores the caption geometry set in the constructor.
			/// </summary>
			public override ButtonShared Disable(bool disabled) {
				if (disabled) {
					label.SetFontSize(0.04f.sh())
						.Style("left:0.00sh;top:0.039sh;width:100%;");
					SetLabelText(Localization.GetString("actions.common.loadShopData"));
					storePrice.Hide();
				} else {
					label.SetFontSize(0.05f.sh())
						.Style("left:0.01sh;top:0.03sh;width:0.46sh;");
					SetLabelText(Localization.GetString("popup.fuelWindow.unlimButton"));
					storePrice.Show();
				}
				return base.Disable(disabled);
			}
		}
		/// <summary>
		/// Vertical gauge with one slot per possible ticket, filled from the bottom, plus a marker
		/// beside the next empty slot that shows the countdown.
		/// </summary>
		public class RestoreProgress: Rect {
			Atlas atlas;
			float sh;
			int bottomOffset;
			int stepSize;
			int elemHeight;
			Panel[] fuelSlots;
			Element markerRect;
			Label timerLabel;

			/// <summary>
			/// -1 cannot match a real value, so the first Update always refreshes the display.
			/// </summary>
			int lastTicketCount = -1;
			int lastTimerValue = -1;
			public RestoreProgress() {
				BaseInit();
				CreateIconAndLabel();
				CreateScale();
			}

			void BaseInit() {
				atlas = Atlas.LockTemporary(
					"texture/gui/atlas/popup/", "popup"
				);
				Style("height:100%;width:0.65sh;color:#fff2;center:-0.385sh;");
			}

			void CreateIconAndLabel() {
				Element ticketIcon = new TexturedRect()
					.SetSprite(atlas["tickets.icon"], SpriteSetMode.textureAndSize)
					.Style("left:0.065sh;top:0.12sh;")
					.AppendTo(this);
				Element ticketLabel = new Label(
						0.05f.sh(),
						Font.TextAlign.center,
						Font.TextVAlign.top
					)
					.SetText(Localization.GetString("popup.ticketWindow.ticket"), false)
					.Style("width:0.2sh;height:0.05sh;left:0.035sh;top:0.29sh;")
					.AppendTo(this);
				AtlasSprite spw = atlas["fuel.splitter"];
				Element hSplitter = new StretchVertical(0.0078f.sh())
					.SetSprite(spw, 6)
					.Style("middle:0px;left:0.005sh;height:0.33sh;")
					.AppendTo(this);
			}

			/// <summary>
			/// Lays out the slots in pixels; e.g. at screen height 1080 with 5 slots: ss = 378,
			/// stepSize = 75, elemHeight = 67, bottomOffset = 81 + (378 - 375) / 2 = 82.
			/// </summary>
			void CreateScale() {
				Element scaleRect = new StretchVertical(0.0723f.sh())
					.SetSprite(atlas["fuel.scale"], 55)
					.Style("left:0.303sh;bottom:0.02sh;height:0.45sh;")
					.AppendTo(this);
				fuelSlots = new Panel[NetworkPlayer.maxTickets];
				AtlasSprite emptySlot = atlas["fuel.slot.empty"];
				AtlasSprite fullSlot = atlas["fuel.slot.full"];
				sh = LanteTra.UI.GUI.screenHeight;
				int ss = (int)(sh * 0.35f + 0.5f);
				stepSize = ss / fuelSlots.Length;
				// Each slot takes 90% of its step, leaving a gap between neighbours.
				elemHeight = (int)(stepSize * 0.9f);
				// The pixels left over after integer division are split evenly below and above,
				// centring the column.
				bottomOffset = (int)(0.075f * sh) +
					(ss - stepSize * fuelSlots.Length) / 2;
				for (int i = 0; i < fuelSlots.Length; i++) {
					Panel el = (Panel)new Panel(
						0.0079f.sh()
					).SetSprite(emptySlot, 6)
					.AppendTo(this);
					el.left = 0.257f.sh();
					// Slot 0 is the lowest, so filling by index grows the column upward.
					el.bottom = (bottomOffset + i * stepSize);
					el.width = 0.0631f.sh();
					el.height = elemHeight;
					fuelSlots[i] = el;
				}
				// The marker starts hidden; UpdateFuelCount fades it in while tickets are below
				// the maximum.
				markerRect = new Rect()
					.Style("width:0.26sh;height:0.053sh;left:0.41sh;")
					.AppendTo(this)
					.Hide();
				AtlasSprite markerIcon = atlas["fuel.marker"];
				new TexturedRect().SetSprite(
						markerIcon,
						SpriteSetMode.textureAndSize
					)
					.Style("top:0.015sh;left:0px;z-index:5;")
					.AppendTo(markerRect);
				// Placeholder text; Update overwrites it with the real countdown.
				timerLabel = new Label(
						0.05f.sh(),
						Font.TextAlign.left,
						Font.TextVAlign.top
					)
					.SetText("00:10:10", false)
					.Style("width:0.6sh;height:0.05sh;left:0.06sh;top:0.0px;")
					.AppendTo(markerRect) as Label;
			}

			void UpdateFuelCount() {
				int ticketCount = NetworkPlayer.tickets;
				if (lastTicketCount == ticketCount) {
					return;
				}
				AtlasSprite emptySlot = atlas["fuel.slot.empty"];
				AtlasSprite fullSlot = atlas["fuel.slot.full"];
				// Slots with an index below the ticket count show the full sprite; the rest show
				// the empty one.
				for (int i = 0; i < fuelSlots.Length; ++ i) {
					Panel el = fuelSlots[i];
					if (i >= ticketCount) {
						el.SetSprite(emptySlot, 6);
					} else {
						el.SetSprite(fullSlot, 6);
					}
				}
				// At or above the slot count there is nothing to restore, so the marker fades out
				// and the timer reads zero.
				if (ticketCount >= fuelSlots.Length) {
					if (markerRect.realVisible) {
						markerRect.FadeOutRecursively(0.5f);
						timerLabel.SetText("00:00:00", false);
					}
				} else {
					if (!markerRect.realVisible) {
						markerRect.FadeInRecursively(0.5f);
					}
					// Aligns the marker with the middle of the first empty slot; with the example
					// values and 2 tickets: 82 + 150 + 33 - 24.84 = 240.16.
					markerRect.bottom = bottomOffset +
						ticketCount * stepSize +
						(elemHeight) / 2 - 0.023f * sh;
				}
			}
			public override void Update() {
				base.Update();
				// Seconds left until the next restore by server time, clamped to zero so a passed
				// deadline reads 00:00:00.
				int timerValue = (int)(
					NetworkPlayer.ticketRestore -
					ServerConnection.serverTime
				);
				if (timerValue < 0) timerValue = 0;
				// All work, including the slot refresh, runs only when the whole-second value
				// changes.
				if (lastTimerValue == timerValue) {
					return;
				}
				UpdateFuelCount();
				lastTimerValue = timerValue;
				// The hour field is always "00"; e.g. 125 seconds gives "00:02:05".
				timerLabel.SetText(
					String.Format(
						"00:{0}:{1}",
						(timerValue / 60).ToString("00"),
						(timerValue % 60).ToString("00")
					),
					false
				);
			}
		}
		Action onClose;
		FreeTicket freeFuelButton;
		FullTankButton paidFuelButton;
		Element limitedContainer;
		Label adwLabel;
		Label unlimitedLabel;

		float sh;
		int bottomOffset;
		int stepSize;
		int elemHeight;
		RestoreProgress restoreProgress;
		/// <summary>
		/// Stores onClose after the content is built; allowExcapeClose is set to true.
		/// </summary>
		public TicketWindow(Action onClose) {
			SetWindowHeight(0.49f.sh());
			atlas = Atlas.LockTemporary(
					"texture/gui/atlas/popup/", "popup"
				);
			CreateContent();
			allowExcapeClose = true;
			this.onClose = onClose;
		}

		/// <summary>
		/// Any window already open is removed, which also runs its onClose, before the new one is
		/// created.
		/// </summary>
		public static TicketWindow Open(Action onClose = null) {
			if (current != null) {
				current.Remove();
			}
			current = new TicketWindow(onClose);
			return current;
		}

		/// <summary>
		/// Places the progress gauge on the left and a splitter after it, then a container holding
		/// the paid button, the video button and the advert caption.
		/// </summary>
		void CreateContent() {
			restoreProgress = (RestoreProgress)(
				new RestoreProgress()
				).AppendTo(container);
			AtlasSprite spw = atlas["fuel.splitter"];
			new StretchVertical(0.0078f.sh())
				.SetSprite(spw, 6)
				.Style("middle:0px;center:0.7sh;height:0.33sh;")
				.AppendTo(container);
			limitedContainer = new Rect()
				.Style("height:100%;width:0.66sh;center:0.34sh;")
				.AppendTo(container);
			paidFuelButton = (FullTankButton)
				(new FullTankButton(
					() => {
						BuyFuel();
					})
				).Style("center:0px;middle:-0.105sh;").AppendTo(limitedContainer);
			freeFuelButton = (FreeTicket)
				(new FreeTicket()).Style("center:0px;middle:0.025sh;")
				.AppendTo(limitedContainer);
			adwLabel = (Label)(new Label(
				0.037f.sh(), Font.TextAlign.center, Font.TextVAlign.top
				).SetLineHeight(0.9f)
				.SetText(Localization.GetString("popup.fuelWindow.advText"), false)
				.Style("width:0.75sh;height:0.05sh;center:0px;bottom:0.09sh;color:#ccc;"))
				.AppendTo(limitedContainer);
		}

		/// <summary>
		/// Gold is deducted before the 100-ticket request and refunded in the callback if the
		/// request fails. With too little gold, the shortfall is passed to NeedMoreGold, e.g. 30
		/// gold gives 20.
		/// </summary>
		void BuyFuel() {
			const int cost = 50;
			if (Progress.PlayerState.gold >= cost) {
				Metrics.LogEvent(
					"res.tickets.restore",
					new MetricEventParam(
						"gold",
						cost
					)
				);
				Progress.PlayerState.AddGold(-cost);
				NetworkPlayer.RestoreTickets(
					100,
					(bool success) => {
						if (!success) {
							Progress.PlayerState.AddGold(cost);
						}
					}
				);
			} else {
				new Popup.NeedMoreGold(cost - Progress.PlayerState.gold, true);
			}
		}

		int lastTimerValue = -1;
		/// <summary>
		/// Starts true to match the initial advText caption, so the caption is rewritten only on
		/// transitions.
		/// </summary>
		bool lastFreeAvailable = true;
		public override void Update() {
			base.Update();
			// Stops here once the window has been removed.
			if (removed) return;
			// Keeps the paid button disabled exactly while tickets equal maxTickets, calling
			// Disable only when that state flips.
			if (paidFuelButton.isDisabled) {
				if (NetworkPlayer.tickets != NetworkPlayer.maxTickets) {
					paidFuelButton.Disable(false);
				}
			} else {
				if (NetworkPlayer.tickets == NetworkPlayer.maxTickets) {
					paidFuelButton.Disable(true);
				}
			}

			if (freeFuelButton.buttonDesabled) {
				if (lastFreeAvailable) {
					lastFreeAvailable = false;
					adwLabel.SetText(
						Localization.GetString("popup.fuelWindow.advUnavailable"),
						false
					);
				}
			} else {
				if (!lastFreeAvailable) {
					lastFreeAvailable = true;
					adwLabel.SetText(
						Localization.GetString("popup.fuelWindow.advText"),
						false
					);
				}
			}
		}

		/// <summary>
		/// A second Remove throws. Unlocking the atlas and invoking onClose happen before the base
		/// removal.
		/// </summary>
		public override void Remove() {
			if (removed) {
				throw new Exception("tickets widtow alredy closed");
			}
			Atlas.UnlockTemporary("popup");
			if (current == this) {
				current = null;
			}
			if (onClose != null) {
				onClose();
			}
			base.Remove();
		}
	}
}
