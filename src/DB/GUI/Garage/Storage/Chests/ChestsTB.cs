/*
 * Builds the chest storage screen: one ChestContainer for each slot in DB.Chest.Chest's slot
 * count, six content cells and a button area. Selecting a card goes through SlotSelected, which
 * deselects the previous card and calls ShowSelected. ShowSelected fills the cells from the
 * chest's content and rebuilds the buttons for the slot's state. The static
 * ChestSlot.onSlotChanged event refreshes all cards and, for the selected slot, the action. Both
 * that subscription and the temporary chests atlas lock taken in the constructor are released in
 * Remove.
 */
using System;
using DB.Chest;
using DB.Progress;
using LanteTra;
using LanteTra.UI;
using UnityEngine;
using Font = LanteTra.UI.Font;
using Rect = LanteTra.UI.Rect;

namespace DB.GUI.Garage.Storage.Chests
{
	/// <summary>
	/// Chests storage: the chest slots, the possible content of the selected chest (six cells) and
	/// the action its state allows: start opening, open now for gold, shorten the wait with a
	/// video, or take the opened chest.
	/// </summary>
	public class ChestsTB : Menu
	{
		public readonly ChestContainer[] slots;
		public event Action<ChestContainer> onSlotSelected;

		readonly Rect contentContainer;
		readonly ContantHolder[] contents;
		readonly Label emptyLabel;
		readonly Rect buttonHolder;
		ChestContainer selectedSlot;

		public ChestsTB(LanteTra.Environment environment) : base(environment)
		{
			// The lock is held until Remove, which unlocks the same key.
			Atlas.LockTemporary("texture/gui/atlas/chests/", "chests");

			new Label(new ScreenHeight(0.06f), Font.TextAlign.center, Font.TextVAlign.top)
				.SetText(Localization.GetString("storage.chests.title"))
				.Style("center:0px;top:0.12sh;width:0.579sh;height:0.06sh;")
				.AppendTo(container);

			Rect slotsHolder = new Rect()
				.Style("width:1.32sh;height:0.4sh;top:0.2sh;center:0px;")
				.AppendTo(container) as Rect;
			slots = new ChestContainer[DB.Chest.Chest.slotsCount];
			for (int i = 0; i < slots.Length; i++)
			{
				ChestContainer slot = new ChestContainer(DB.Chest.Chest.GetSlotState(i));
				slot.AppendTo(slotsHolder);
				// Cards are 0.3sh wide and placed every 0.34sh.
				slot.left = new ScreenHeight(i * 0.34f);
				slot.onSelect += SlotSelected;
				slots[i] = slot;
			}

			emptyLabel = new Label(new ScreenHeight(0.05f), Font.TextAlign.center, Font.TextVAlign.top)
				.SetText(Localization.GetString("storage.chests.unselect"))
				.Style("center:0px;bottom:0.2sh;width:0.8sh;height:0.06sh;color:#aaa;")
				.AppendTo(container) as Label;

			contentContainer = new Rect()
				.Style("width:0.99sh;height:0.18sh;center:0px;bottom:0.17sh;")
				.AppendTo(container) as Rect;
			// Hidden until a slot that holds a chest is selected; emptyLabel is shown in its
			// place.
			contentContainer.Hide();
			contents = new ContantHolder[6];
			for (int i = 0; i < contents.Length; i++)
			{
				ContantHolder cell = new ContantHolder(i, contentContainer);
				// Two rows of three: cells 0 to 2 form one row, and cells 3 to 5 reuse the same
				// three columns and also set bottom.
				cell.left = new ScreenHeight((i % 3) * 0.33f);
				if (i >= 3)
					cell.bottom = new Unit();
				contents[i] = cell;
			}

			buttonHolder = new Rect()
				.Style("width:0.6sh;height:0.12sh;center:0px;bottom:0.03sh;")
				.AppendTo(container) as Rect;

			ChestSlot.onSlotChanged += SlotStateChanged;
		}

		/// <summary>No slot selected: the content and the action are hidden.</summary>
		public void ClearSelection()
		{
			// The removed check skips a card that has already been taken out of the UI.
			if (selectedSlot != null && !selectedSlot.removed)
				selectedSlot.Deselect();
			selectedSlot = null;
			contentContainer.Hide();
			buttonHolder.Empty();
			emptyLabel.SetText(Localization.GetString("storage.chests.unselect")).Show();
		}

		void SlotSelected(ChestContainer slot)
		{
			// The previous card is deselected only when another card is chosen; choosing the same
			// card again keeps it selected.
			if (selectedSlot != null && selectedSlot != slot && !selectedSlot.removed)
				selectedSlot.Deselect();
			selectedSlot = slot;
			ShowSelected();
			if (onSlotSelected != null)
				onSlotSelected(slot);
		}

		void ShowSelected()
		{
			// Buttons are always cleared first, so rebuilding never stacks them.
			buttonHolder.Empty();
			if (selectedSlot == null)
				return;
			ChestSlot slot = selectedSlot.chestData;
			DB.Chest.Chest chest = slot.chest;
			if (chest == null)
			{
				contentContainer.Hide();
				emptyLabel.SetText(Localization.GetString("storage.chests.empty")).Show();
				return;
			}

			Content content = chest.content;
			// The cell order is fixed: silver, gold, resources, then the three booster kinds.
			contents[0].SetCount(content.silverMin, content.silverMax);
			contents[1].SetCount(content.goldMin, content.goldMax);
			// Resources and boosters are kept in tenths.
			contents[2].SetCount((content.resource_add_min + content.resource_base_min) / 10, (content.resource_add_max + content.resource_base_max) / 10);
			// Integer division drops the remainder: a range of 25 to 39 tenths shows as 2 to 3.
			contents[3].SetCount(content.booster_normal_min / 10, content.booster_normal_max / 10);
			contents[4].SetCount(content.booster_special_min / 10, content.booster_special_max / 10);
			contents[5].SetCount(content.booster_legenadry_min / 10, content.booster_legenadry_max / 10);
			contentContainer.Show();
			emptyLabel.Hide();

			switch (slot.state)
			{
				case ChestSlotState.full:
					// When OpeningAllow is false, a grey notice takes the place of the button.
					if (DB.Chest.Chest.OpeningAllow())
						new Button_Blue(Localization.GetStringOrNull("storage.chests.beginOpening") ?? "Open", slot.BeginOpening)
							.AppendTo(buttonHolder);
					else
						new Label(new ScreenHeight(0.04f), Font.TextAlign.center, Font.TextVAlign.middle)
							.SetText(Localization.GetStringOrNull("storage.chests.oneAtTime") ?? "Another chest is opening")
							.Style("width:100%;height:100%;color:#aaa;")
							.AppendTo(buttonHolder);
					break;
				case ChestSlotState.openning:
					// The price is read once, when the button is built, and it stays as shown
					// until ShowSelected runs again.
					int price = slot.openingPrice;
					new Button_Blue(string.Format("{0} {1}", Localization.GetStringOrNull("storage.chests.openNow") ?? "Open now:", price), () =>
					{
						// Gold and state are checked again at tap time, because the button can
						// outlive the state it was built for; if the check fails, the tap does
						// nothing.
						if (PlayerState.gold < price || slot.state != ChestSlotState.openning)
							return;
						PlayerState.AddGold(-price);
						slot.ForcedOpen();
						// The gold spent and the forced opening are saved at once.
						GameProgress.Save();
					}).AppendTo(buttonHolder);
					DB.Advertisement.Advertisement ads = DB.Advertisement.Advertisement.active;
					// The video button is added only if an ad provider exists and has a video
					// ready when the buttons are built.
					if (ads != null && ads.videoReady)
					{
						new Button_Blue_ADW(string.Format("-{0} min", slot.advertisementBonus), () =>
						{
							ads.StartRewardedVideo(result =>
							{
								// Only a finished video on a slot that is still opening grants the
								// time bonus.
								if (result == DB.Advertisement.VideoViewResult.finished && slot.state == ChestSlotState.openning)
									slot.AdvTimeBonus();
							});
						}).Style("bottom:0.13sh;").AppendTo(buttonHolder);
					}
					break;
				case ChestSlotState.opened:
					new Button_Blue(Localization.GetStringOrNull("storage.chests.take") ?? "Take", slot.Open)
						.AppendTo(buttonHolder);
					break;
			}
		}

		/// <summary>Any slot change refreshes every card and the selected one's action.</summary>
		void SlotStateChanged(ChestSlot changed)
		{
			foreach (ChestContainer slot in slots)
				slot.UpdateSlotState();
			// Only the selected card's action area is rebuilt, and only when the changed slot is
			// that card's slot.
			if (selectedSlot != null && selectedSlot.chestData == changed)
				ShowSelected();
		}

		public override void Remove()
		{
			base.Remove();
			ChestSlot.onSlotChanged -= SlotStateChanged;
			Atlas.UnlockTemporary("chests");
		}
	}
}
