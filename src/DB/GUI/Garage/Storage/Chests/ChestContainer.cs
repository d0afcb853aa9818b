/*
 * Draws one chest slot from its ChestSlot. UpdateSlotState writes the label text for the slot's
 * state, and while the slot is opening, Update refreshes the countdown on every frame. Select and
 * Deselect change only the selected flag and the colour. Select also raises onSelect, so the
 * owning storage screen can deselect the previous slot.
 */
using System;
using DB.Chest;
using LanteTra;
using LanteTra.UI;
using UnityEngine;
using Font = LanteTra.UI.Font;

namespace DB.GUI.Garage.Storage.Chests
{
	/// <summary>
	/// One chest slot of the storage: what the slot holds (empty, a chest, a chest opening with
	/// the time left, an opened chest) and whether it is selected. Tapping it selects it.
	/// </summary>
	public class ChestContainer : TexturedRect
	{
		public readonly ChestSlot chestData;
		public event Action<ChestContainer> onSelect;

		readonly Label stateLabel;
		readonly Label timeLabel;
		bool selected;
		/// <summary>
		/// This sentinel is below any value that can be shown, because delays are clamped to zero
		/// or more, so the first UpdateTime always writes the label.
		/// </summary>
		int shownDelay = int.MinValue;

		static readonly Color normalColor = new Color(0.09f, 0.1f, 0.12f, 0.9f);
		static readonly Color selectedColor = new Color(0.15f, 0.35f, 0.55f, 0.95f);

		public ChestContainer(ChestSlot chestData)
		{
			if (chestData == null)
				throw new ArgumentNullException("chestData");
			this.chestData = chestData;
			SetName("ChestSlot_" + chestData.index);
			Style("width:0.3sh;height:0.4sh;");
			color = normalColor;

			stateLabel = new Label(new ScreenHeight(0.035f), Font.TextAlign.center, Font.TextVAlign.middle)
				.Style("width:95%;height:0.1sh;center:0px;top:0.12sh;")
				.IgnoreEvents(true)
				.AppendTo(this) as Label;
			timeLabel = new Label(new ScreenHeight(0.04f), Font.TextAlign.center, Font.TextVAlign.top)
				.Style("width:100%;height:0.05sh;bottom:0.04sh;color:#f8cb43;")
				.IgnoreEvents(true)
				.AppendTo(this) as Label;

			OnTap((s, e) => Select());
			UpdateSlotState();
		}

		public bool isSelected
		{
			get { return selected; }
		}

		public void Select()
		{
			// A second tap on a slot that is already selected neither recolours it nor raises
			// onSelect again.
			if (selected)
				return;
			selected = true;
			color = selectedColor;
			if (onSelect != null)
				onSelect(this);
		}

		public void Deselect()
		{
			// Deselect raises no event; the code that switches the selection calls it.
			selected = false;
			color = normalColor;
		}

		public void UpdateSlotState()
		{
			switch (chestData.state)
			{
				case ChestSlotState.full:
					stateLabel.SetText(ChestName());
					timeLabel.SetText(string.Empty);
					break;
				case ChestSlotState.openning:
					stateLabel.SetText(ChestName());
					// Resetting the sentinel forces the countdown to be written, even when the
					// delay equals the one shown last.
					shownDelay = int.MinValue;
					UpdateTime();
					break;
				case ChestSlotState.opened:
					stateLabel.SetText(Localization.GetStringOrNull("storage.chests.ready") ?? "Open!");
					timeLabel.SetText(string.Empty);
					break;
				default:
					stateLabel.SetText(Localization.GetStringOrNull("storage.chests.emptySlot") ?? "Empty");
					timeLabel.SetText(string.Empty);
					break;
			}
		}

		string ChestName()
		{
			DB.Chest.Chest chest = chestData.chest;
			// A slot with no chest shows an empty name.
			if (chest == null)
				return string.Empty;
			return Localization.GetStringOrNull("chest.name." + chest.type) ?? chest.type.ToString();
		}

		public override void Update()
		{
			base.Update();
			if (chestData.state == ChestSlotState.openning)
				UpdateTime();
		}

		void UpdateTime()
		{
			// A negative delay is shown as 0:00:00.
			int delay = Mathf.Max(0, chestData.openingDelay);
			// The label text is rebuilt only when the whole-second delay changes, not on every
			// frame.
			if (delay == shownDelay)
				return;
			shownDelay = delay;
			TimeSpan left = TimeSpan.FromSeconds(delay);
			// Hours come from TotalHours, so they are not capped at 24: 3725 s shows as 1:02:05
			// and 90000 s as 25:00:00.
			timeLabel.SetText(string.Format("{0}:{1:00}:{2:00}", (int)left.TotalHours, left.Minutes, left.Seconds));
		}
	}
}
