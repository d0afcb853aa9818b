/*
 * Builds the chest storage tab: a title, four ChestHolder cards for slots 0 to 3, and a six-cell
 * panel listing what the selected chest contains. The constructor loads the chest bundle and locks
 * the "chests" atlas before creating cards, because ChestHolder and ContantHolder fetch that atlas
 * by name. A card's onSelect reaches Slot_onSelect, which deselects the previous card, fills the
 * panel from the chest's content, and raises onSlotSelected. Any ChestSlot change refreshes all
 * four cards. Remove releases the atlas and bundle and unsubscribes from the static slot event.
 */
using DB.Chest;
using DSDK = LanteTra;
using LanteTra.UI;
using LanteTra.UI.Font;

using System;
using UnityEngine;

namespace DB.GUI.Garage.Storage.Chests_Old
{
	public class ChestsTB : Menu
	{
		private Label titleLabel;
		/// <summary>
		/// Always four cards, indexed the same as the slot numbers passed to
		/// Chest.Chest.GetSlotState.
		/// </summary>
		public ChestHolder[] slots;

		public static LanteTra.UI.Atlas chestAtlas;

		private DSDK.UI.Element contentContainer;
		/// <summary>
		/// Six cells: silver, gold, resources, then normal, special and legendary boosters,
		/// matching ContantHolder's index cases.
		/// </summary>
		private ContantHolder[] contents;
		private Label emptyLabel;

		public ChestsTB(LanteTra.Environment environment) : base(environment)
		{
			DSDK.BundleManager.LoadBundle("textures/gui/bmp_chest", "bmp_chests");

			chestAtlas = Atlas.LockTemporary("texture/gui/atlas/chests/", "chests");

			titleLabel = new Label(new Unit(0.06f, SUnit.screenHeight), TextAlign.center, TextVAlign.top, null)
				.SetText(DSDK.Localization.GetString("storage.chests.title"))
				.SetColorFilling(Color.white, new Color(0.55f, 0.75f, 0.98f), FontColorFilling.verticalGradient)
				.SDF_SetThreshold(0.06f, 0.5f)
				.Style("center:0px;top:0.12sh;width:0.579sh;height:0.06sh;").AppendTo(container) as Label;


			emptyLabel = new Label(new Unit(0.05f, SUnit.screenHeight), TextAlign.center, TextVAlign.top, null)
				.SetText(DSDK.Localization.GetString("storage.chests.unselect"))
				.SDF_SetThreshold(0.06f, 0.5f)
				.Style("center:0px;bottom:0.17sh;width:0.579sh;height:0.06sh;color:#aaa;").AppendTo(container) as Label;

			slots = new ChestHolder[4];

			DSDK.UI.Element slotsHolder = new DSDK.UI.Rect().Style("width:1.25sh;height:0.4210sh;z-index:10;color:#fff2;top:0.225sh;center:0px;")
				.AppendTo(container);

			float slotWidth = 0f;

			float height = DSDK.UI.GUI.screenHeight;
			// Wider screens (aspect above 1.4) get a wider row and wider spacing between cards.
			if (DSDK.UI.GUI.aspectRation > 1.4f)
			{
				slotWidth = 0.34605262f * height;
				slotsHolder.width = new Unit(1.35f * height);
			}
			else
			{
				slotWidth = 0.31315790f * height;
				slotsHolder.width = new Unit(1.25f * height);
			}

			for (int i = 0; i < 4; i++)
			{
				ChestHolder chest = new ChestHolder(Chest.Chest.GetSlotState(i)).AppendTo(slotsHolder).Style("top:3px;") as ChestHolder;
				// Cards are laid out left to right, each slotWidth pixels apart with a 3-pixel
				// inset.
				chest.left = new Unit(slotWidth * i + 3);

				slots[i] = chest;
				chest.onSelect += Slot_onSelect;
			}

			contentContainer = new DSDK.UI.Rect().Style("width:0.97sh;height:0.2078sh;center:0px;bottom:0.0657sh;z-index:20;").Hide().AppendTo(container);

			contents = new ContantHolder[6];
			for (int i = 0; i < 6; i++)
			{
				ContantHolder param = new ContantHolder(i);
				param.AppendTo(contentContainer);

				// Three cells per row, 0.33 screen heights apart. Indices 3 to 5 are anchored to
				// the bottom edge of the container, forming the second row.
				param.left = new Unit((i % 3) * 0.33f, SUnit.screenHeight);
				if (i >= 3)
				{
					param.bottom = new Unit();
				}

				contents[i] = param;
			}

			// Static event, so it must be removed in Remove, or the removed tab would keep
			// receiving updates.
			ChestSlot.onSlotChanged += SlotStateChanged;
		}

		private void SlotStateChanged(ChestSlot obj)
		{
			for (int i = 0; i < 4; i++) {
				slots[i].UpdateSlotState();
			}
		}

		public event Action<ChestHolder> onSlotSelected;

		private ChestHolder selectedSlot;
		private void Slot_onSelect(ChestHolder slot)
		{
			// Deselects the previous card unless it was already removed.
			if (selectedSlot != null && !selectedSlot.removed)
			{
				selectedSlot.Deselect();
			}
			selectedSlot = slot;

			Chest.Chest chest = slot.slot.chest;
			if (chest != null)
			{
				Content content = chest.content;

				contents[0].SetCount(content.silverMin, content.silverMax);
				contents[1].SetCount(content.goldMin, content.goldMax);
				// Resource and booster bounds are divided by 10 with integer division before
				// display; for example, an add_min of 25 and a base_min of 40 give 2 + 4 = 6.
				contents[2].SetCount((content.resource_add_min / 10) + (content.resource_base_min / 10), (content.resource_add_max / 10) + (content.resource_base_max / 10));

				contents[3].SetCount(content.booster_normal_min / 10, content.booster_normal_max / 10);
				contents[4].SetCount(content.booster_special_min / 10, content.booster_special_max / 10);
				contents[5].SetCount(content.booster_legenadry_min / 10, content.booster_legenadry_max / 10);

				contentContainer.Show();
				emptyLabel.Hide();
			}
			else
			{
				contentContainer.Hide();
				// Selecting an empty slot hides the content panel and reuses emptyLabel to show
				// the empty-slot text.
				emptyLabel.SetText(DSDK.Localization.GetString("storage.chests.empty")).Show();
			}

			onSlotSelected?.Invoke(slot);
		}

		public override void Activation(Action onComplited)
		{
			base.Activation(onComplited);
		}

		public override void Deactivation(Action onComplited)
		{
			base.Deactivation(onComplited);
		}

		public override void Remove()
		{
			base.Remove();

			Atlas.UnlockTemporary("chests");
			DSDK.BundleManager.UnloadBundle("bmp_chests");

			ChestSlot.onSlotChanged -= SlotStateChanged;
		}
	}
}
