/*
 * Shows one chest slot as a selectable card with a border, a header holding a title or countdown
 * and a progress bar, a chest picture, and a bottom button whose two labels change with the slot
 * state. UpdateSlotState first undoes what the previous state (lastState) added and then sets up
 * the card for the new state, loading the chest picture from a bundle through a callback. Tapping
 * the card selects it: onSelect fires and the button slides into view. Tapping the button then
 * starts opening, buys an instant open with gold, or takes the opened chest, depending on the
 * state. Update moves the flare animation and, while the chest is opening, refreshes the
 * countdown, progress and price.
 */
using System;
using DB.Chest;
using DB.GUI.Popup;
using DB.Progress;
using LanteTra;
using LanteTra.UI;
using LanteTra.UI.Font;
using Animations = LanteTra.UI.Animations;

namespace DB.GUI.Garage.Storage.Chests_Old
{
	public class ChestHolder : TexturedRect
	{
		/// <summary>
		/// Drawn above everything else (z-index 50) and set to ignore events, so taps reach the
		/// card beneath. Select and Deselect swap its sprite between the plain and the selected
		/// border.
		/// </summary>
		private Border border;

		private TexturedRect headerHolder;
		private TexturedRect bottonHolder;
		private TexturedRect chestHolder;
		private TexturedRect tierHolder;

		private Label headerLabel;
		public readonly ChestSlot slot;

		private Atlas atlas;

		private Panel progressBack;

		private Label buttonMainLabel;
		private Label buttonAddLabel;

		/// <summary>
		/// Gates both tap handlers: a tap on the card only selects an unselected card, and the
		/// button only acts on a selected card.
		/// </summary>
		private bool isSelected;

		private TexturedRect flareTexture;

		/// <summary>
		/// Remaining seconds last written to the labels; Update rebuilds the texts only when this
		/// value changes, not every frame.
		/// </summary>
		private int lastDelay;

		public ChestHolder(ChestSlot slot)
		{
			atlas = Atlas.Get("chests");

			AtlasSprite back = atlas["slot.border"];
			border = new Border(new Unit(4f)).SetSprite(back, new Unit(4f)).Style("width:100%;height:100%;pixel-correction:-2;z-index:50;").SetOuter(true).IgnoreEvents(true).AppendTo(this) as Border;

			SetSprite(atlas["slot.back"], SpriteSetMode.textureAndSize).Style("width:0.2973sh;height:0.4078sh;");

			this.slot = slot;

			headerHolder = new TexturedRect().SetSprite(atlas["title.back"], SpriteSetMode.textureAndSize).Style("width:100%;z-index:20;").AppendTo(this) as TexturedRect;
			new TexturedRect().SetSprite(atlas["title.glow"], SpriteSetMode.textureAndSize).Style("width:100%;height:100%;z-index:1;").AppendTo(headerHolder);

			// Dynamic label whose "<* e:clock;>" tag is turned into an icon by EmbedProcedding;
			// UpdateSlotState and Update replace the initial text.
			headerLabel = new Label(new Unit(0.047f, SUnit.screenHeight), TextAlign.center, TextVAlign.top, null).MakeDynamic().SetEmbedProcess(EmbedProcedding)
				.SetText("<* e:clock;></> 12:35:05")
				.Style("width:100%;height:0.05sh;z-index:5;")
				.AppendTo(headerHolder) as Label;

			tierHolder = new TexturedRect().Style("top:0.009sh;left:0.009sh;").AppendTo(headerHolder) as TexturedRect;

			// Hidden until the opening state. Its first child Rect holds the fill panel, and
			// Update sets that Rect's width in percent to show progress.
			progressBack = new Panel(new Unit(4f)).SetSprite(atlas["progress.back"], new Unit(4f))
				.Style("height:0.0197sh;width:0.2710sh;top:0.0552sh;center:0px;")
				.Hide().AppendTo(headerHolder) as Panel;

			Element prgElem = new Rect().Style("height:100%;").AppendTo(progressBack);
			new Panel(new Unit(4f)).SetSprite(atlas["progress.frwd"], new Unit(4f))
				.Style("height:0.0197sh;width:0.2710sh;")
				.AppendTo(prgElem);


			// Starts below the card at bottom -0.11sh; Select animates it to 0 and Deselect
			// animates it back to -0.11.
			bottonHolder = new TexturedRect().Style("width:100%;z-index:20;bottom:-0.11sh;height:0.0974sh;").AppendTo(this) as TexturedRect;
			buttonMainLabel = new Label(new Unit(0.05f, SUnit.screenHeight), TextAlign.center, TextVAlign.top, null).SetText("Текст на кнопке!")
				.Style("width:100%;height:0.053sh;").AppendTo(bottonHolder) as Label;
			buttonAddLabel = new Label(new Unit(0.05f, SUnit.screenHeight), TextAlign.center, TextVAlign.top, null).SetEmbedProcess(EmbedProcedding)
				.SetText("Текст на кнопке!").Style("width:100%;height:0.053sh;").AppendTo(bottonHolder) as Label;

			chestHolder = new TexturedRect().Style("width:0.26sh;height:0.26sh;center:0px;top:0.07sh;z-index:10;").AppendTo(this) as TexturedRect;
			// lastState starts as unknown, so the teardown switch does nothing on this first call.
			UpdateSlotState(this.slot.state);

			onTap += TapOnSlot;
			bottonHolder.onTap += TapOnButton;
		}

		public event Action<ChestHolder> onSelect;


		/// <summary>
		/// Embed callback run while a label rebuilds its text, so Label.currentRebuilding is the
		/// label that owns the tag. It reuses the child named after the embed, or creates one, so
		/// repeated rebuilds do not stack icons.
		/// </summary>
		public void EmbedProcedding(TextEmbed embed)
		{
			Label label = Label.currentRebuilding;
			TexturedRect textIcon = label[embed.name] as TexturedRect ?? new TexturedRect().AppendTo(label).SetName(embed.name) as TexturedRect;

			// Names other than clock and gold keep this empty sprite and an offset of 1.
			AtlasSprite sprite = new AtlasSprite();
			float offset = 1;
			switch (embed.name)
			{
				case "clock":
					sprite = atlas["title.clock"];
					offset = 1.5f;
					break;
				case "gold":
					sprite = Atlas.Get("shared")["icon.gold.32"];
					offset = 1.6f;
					break;
			}

			textIcon.SetSprite(sprite, SpriteSetMode.textureAndSize);
			// Runs after layout, once the embed's position is known. It lines the icon up with the
			// text, lifting it by the sprite's height and pushing it down by 0.033 screen heights
			// times the offset.
			embed.finalProcessing = (TextEmbed e) => {
				textIcon.top = new Unit(e.position.y + ((0.033f * offset) - sprite.height.value) * LanteTra.UI.GUI.screenHeight, SUnit.pixel);
				textIcon.left = new Unit(e.position.x, SUnit.pixel);
			};
			// Reserves the sprite's width in the text flow so the following characters start after
			// the icon.
			embed.width = sprite.width;
		}

		private void TapOnSlot(Element pSender, Event pEvent)
		{
			if (isSelected)
			{
				return;
			}
			Select();
		}

		/// <summary>
		/// Acts only when the card is selected and the slot holds a chest, choosing the action from
		/// the slot state.
		/// </summary>
		private void TapOnButton(Element pSender, Event pEvent)
		{
			if (!isSelected)
			{
				return;
			}

			Chest.Chest chest = slot.chest;
			if (chest == null)
			{
				return;
			}

			switch (slot.state)
			{
				case ChestSlotState.full:
					if (Chest.Chest.OpeningAllow())
					{
						slot.BeginOpening();
					}
					break;
				case ChestSlotState.openning:
					int price = slot.openingPrice;
					// If the player lacks gold, a popup gets the shortfall and nothing is charged.
					// For example, a price of 50 with 30 gold passes 20. Otherwise gold is taken
					// before the chest is force-opened.
					if (price > PlayerState.gold)
					{
						new NeedMoreGold(price - PlayerState.gold);
						return;
					}

					PlayerState.AddGold(-price);
					slot.ForcedOpen();

					break;
				case ChestSlotState.opened:
					slot.Open();
					break;
			}
		}

		public void Select()
		{
			if (isSelected)
			{
				return;
			}
			// Listeners run while isSelected is still false; ChestsTB uses this moment to deselect
			// the previous card.
			onSelect?.Invoke(this);
			isSelected = true;

			AtlasSprite back = atlas["slot.border.selected"];
			border.SetSprite(back, new Unit(4f));

			if (slot.chest != null)
			{
				// The button slides in only for slots with a chest, so an empty selected slot
				// shows no button.
				bottonHolder.StopAnimation(false).Animate(0.17f, CurvesPrefab.smoothStop, new Animations.Bottom(0));
			}
		}

		public void Deselect()
		{
			if (!isSelected)
			{
				return;
			}

			isSelected = false;

			AtlasSprite back = atlas["slot.border"];
			border.SetSprite(back, new Unit(4f));
			bottonHolder.StopAnimation(false).Animate(0.17f, CurvesPrefab.smoothStart, new Animations.Bottom(-0.11f));
		}

		public void UpdateSlotState()
		{
			UpdateSlotState(slot.state);
		}

		private ChestSlotState lastState = ChestSlotState.unknown;

		/// <summary>
		/// Two passes. The first removes what the previous state added: it clears the countdown
		/// text and hides the progress bar, clears the extra button label, or restores the normal
		/// background. The second configures the header, button and picture for the new state.
		/// </summary>
		private void UpdateSlotState(ChestSlotState state)
		{
			switch (lastState)
			{
				case ChestSlotState.openning:
					headerLabel.Empty();
					progressBack.Hide();
					break;
				case ChestSlotState.full:
					buttonAddLabel.Empty();
					break;
				case ChestSlotState.opened:
					SetSprite(atlas["slot.back"], SpriteSetMode.textureOnly);
					break;
			}
			// Stored before ShowChestIcon runs, because its bundle callback reads lastState to
			// decide between the closed and the opened picture.
			lastState = state;

			switch (state)
			{
				case ChestSlotState.opened:
					SetSprite(atlas["slot.back.opened"], SpriteSetMode.textureOnly);
					headerHolder.Show();
					bottonHolder.SetSprite(atlas["botton.ready.back"], SpriteSetMode.textureOnly).Show();
					headerLabel.SetText(Localization.GetString("storage.chests.title.opend")).Style("top:0.008sh;");
					buttonMainLabel.SetText(Localization.GetString("storage.chests.button.take")).SetFontSize(new Unit(0.055f, SUnit.screenHeight)).Style("top:0.015sh;").color = UnityEngine.Color.black;
					buttonAddLabel.Hide();
					headerLabel.center = new Unit(0f, SUnit.pixel);
					tierHolder.Hide();

					ShowChestIcon();
					break;
				case ChestSlotState.openning:
					headerHolder.Show();
					progressBack.Show();
					bottonHolder.SetSprite(atlas["botton.normal.back"], SpriteSetMode.textureOnly).Show();
					headerLabel.Style("top:-0.001sh;");
					buttonMainLabel.SetText(Localization.GetString("storage.chests.button.open.now")).SetFontSize(new Unit(0.043f, SUnit.screenHeight)).Style("top:-0.001sh;").color = UnityEngine.Color.white;
					buttonAddLabel.SetText("<* e:gold;></> " + slot.openingPrice).SetFontSize(new Unit(0.047f, SUnit.screenHeight)).Style("top:0.04sh;").Show().color = UnityEngine.Color.white;
					headerLabel.center = new Unit(0f, SUnit.pixel);
					tierHolder.Hide();

					ShowChestIcon();
					break;
				case ChestSlotState.full:
					headerHolder.Show();
					bottonHolder.SetSprite(atlas["botton.normal.back"], SpriteSetMode.textureOnly).Show();
					headerLabel.SetText(Localization.GetString("storage.chests.name." + (int)slot.chest.type)).Style("top:0.008sh;");
					headerLabel.center = new Unit(0.035f, SUnit.screenHeight);
					tierHolder.Show();
					// Tier 1 and tier 2 pick a tier badge; any other tier keeps whatever badge the
					// holder already had.
					switch (slot.tier)
					{
						case 1:
							tierHolder.SetSprite(Atlas.Get("shared")["car.class.big.a"], SpriteSetMode.textureAndSize);
							break;
						case 2:
							tierHolder.SetSprite(Atlas.Get("shared")["car.class.big.b"], SpriteSetMode.textureAndSize);
							break;
					}

					if (Chest.Chest.OpeningAllow())
					{
						buttonMainLabel.SetText(Localization.GetString("storage.chests.button.open")).SetFontSize(new Unit(0.043f, SUnit.screenHeight)).Style("top:-0.001sh;").color = UnityEngine.Color.white;
						buttonAddLabel.SetFontSize(new Unit(0.047f, SUnit.screenHeight)).Style("top:0.04sh;").Show().color = UnityEngine.Color.white;
						// Integer hours form the localization key; for example, an opening time of
						// 10800 seconds gives "storage.chests.title.time.3".
						buttonAddLabel.SetText(Localization.GetString("storage.chests.title.time." + slot.chest.GetOpeningTime() / 3600));
					}
					else
					{
						buttonMainLabel.SetText(Localization.GetString("storage.chests.button.closed")).SetFontSize(new Unit(0.055f, SUnit.screenHeight)).Style("top:0.015sh;").color = UnityEngine.Color.white;
						buttonAddLabel.Hide();
					}

					ShowChestIcon();
					break;
				// An empty slot hides the header, the button and the chest picture, leaving only
				// the card background and border.
				case ChestSlotState.empty:
					headerHolder.Hide();
					bottonHolder.Hide();
					chestHolder.Hide();
					break;
			}
		}

		/// <summary>
		/// The picture appears only after the "bmp_chests" bundle callback sets a texture; texture
		/// names are built from the chest's chestModel plus a suffix.
		/// </summary>
		private void ShowChestIcon()
		{
			Chest.Chest chest = slot.chest;
			chestHolder.Show();
			BundleManager.GetBundle("bmp_chests", (BundleDescriptor bundle) => {
				// Skips the work if the card was removed before the bundle callback ran.
				if (removed)
				{
					return;
				}

				// Reads lastState when the callback runs, so the picture follows the most recent
				// state even if the state changed while the bundle loaded.
				switch (lastState)
				{
					case ChestSlotState.openning:
					case ChestSlotState.full:
						UnityEngine.Texture texture = bundle.GetObject<UnityEngine.Texture>(chest.chestModel + "_closed");
						chestHolder.SetTexture(texture);
						break;
					case ChestSlotState.opened:
						UnityEngine.Texture texture2 = bundle.GetObject<UnityEngine.Texture>(chest.chestModel + "_opened");
						chestHolder.SetTexture(texture2);

						UnityEngine.Texture particleTexture = bundle.GetObject<UnityEngine.Texture>("particles_source");
						UnityEngine.Texture motionTexture = bundle.GetObject<UnityEngine.Texture>(chest.chestModel + "_flow");
						// The opened state adds a flare layer that scrolls the particles texture
						// through the model's flow texture; Update drives its offset.
						flareTexture = new TexturedRect().SetTexture(particleTexture)
							.Render_Mask(RMode_Mask.motion).SetMotionTexture(motionTexture)
							.Style("width:124%;height:62%;center:0px;z-index:10;").SetOuter(true)
							.AppendTo(chestHolder) as TexturedRect;

						// Position and tint of the flare depend on the chest type; other types
						// keep the default placement and color.
						switch (chest.type)
						{
							case ChestType.medium:
								flareTexture.top = new ScreenHeight(-0.03f);
								flareTexture.center = new ScreenHeight(0.005f);
								flareTexture.color = new UnityEngine.Color(1, 0.9f, 0.72f);
								break;
							case ChestType.small:
								flareTexture.top = new ScreenHeight(-0.007f);
								flareTexture.center = new ScreenHeight(0.01f);
								flareTexture.color = new UnityEngine.Color(0.72f, 0.9f, 1f);
								break;
							case ChestType.huge:
								flareTexture.top = new ScreenHeight(-0.032f);
								flareTexture.center = new ScreenHeight(0.007f);
								flareTexture.color = new UnityEngine.Color(1, 0.72f, 1);
								break;
						}
						break;
				}
			});
		}

		private UnityEngine.Vector2 flareOffset;
		public override void Update()
		{
			base.Update();

			// The offset grows by 0.1 per second and wraps back to 0 after passing 1, so the flare
			// loops about every 10 seconds.
			flareOffset += new UnityEngine.Vector2(0, UnityEngine.Time.deltaTime * 0.1f);
			if (flareOffset.y > 1)
			{
				flareOffset.y = 0;
			}
			if (flareTexture != null)
			{
				flareTexture.SetMotionOffset(flareOffset);
			}

			switch (slot.state)
			{
				case ChestSlotState.openning:
					int newDelay = slot.openingDelay;
					// Clamped to at least 1, so the countdown shows 00:00:01 rather than zero
					// while the slot is still opening.
					if (newDelay < 1)
					{
						newDelay = 1;
					}

					if (lastDelay != newDelay)
					{
						lastDelay = newDelay;

						// Splits the seconds for display; for example, 3725 gives 1 hour, a
						// remainder of 125, then 2 minutes and 5 seconds, shown as 01:02:05.
						int hours = newDelay / 3600;
						int restSec = newDelay % 3600;
						int minutes = restSec / 60;
						int seconds = restSec % 60;

						headerLabel.SetText($"<* e:clock;></> {hours:D2}:{minutes:D2}:{seconds:D2}");
						// The fill shows elapsed time: with an opening time of 7200 and 1800
						// seconds left, the width is 100 − 25 = 75%. The float cast keeps the
						// division from truncating.
						progressBack.firstChild.width = new Unit(100 - (float)lastDelay / slot.chest.GetOpeningTime() * 100, SUnit.percent);

						buttonAddLabel.SetText("<* e:gold;></> " + slot.openingPrice);
					}
					break;
			}
		}
	}
}
