/*
 * Builds a vertical panel of three part rows for the painting tool, each with a localized caption
 * and a hidden mark. A tap calls Select, which recolours the rows and raises onPartChanged only
 * when the part differs from the current one, so tapping the selected part again is silent. Part 0
 * starts selected without an event. UpdateSlotChanging shows a mark on each part of the selected
 * car with a temporary paint set; with no car selected it leaves the marks as they are.
 */
using System;
using DB.Cars;
using LanteTra;
using LanteTra.UI;
using UnityEngine;
using Font = LanteTra.UI.Font;
using Rect = LanteTra.UI.Rect;

namespace DB.GUI.Garage.Painting
{
	/// <summary>
	/// The parts the painting tool paints: body (0), front rims (1) and rear rims (2). Tapping
	/// one selects it (onPartChanged). A part whose new paint is previewed but not applied is
	/// marked (UpdateSlotChanging).
	/// </summary>
	public class PartSelector : Rect
	{
		public event Action<int> onPartChanged;

		readonly Rect[] parts;
		readonly Rect[] changedMarks;
		int selected;

		static readonly string[] partKeys = { "painting.part.body", "painting.part.wheel", "painting.part.wheel2" };
		static readonly string[] partNames = { "Body", "Rims", "Rear rims" };
		static readonly Color partColor = new Color(0f, 0f, 0f, 0.6f);
		static readonly Color selectedColor = new Color(0.9f, 0.45f, 0.05f, 0.9f);

		public PartSelector()
		{
			SetName("PartSelector");
			Style("width:0.3sh;height:0.33sh;left:0.02sh;top:0.3sh;").AppendToRoot();

			parts = new Rect[partKeys.Length];
			changedMarks = new Rect[partKeys.Length];
			for (int i = 0; i < parts.Length; i++)
			{
				// A per-iteration copy, so each tap closure keeps its own index instead of the
				// loop's final i.
				int index = i;
				Rect part = new Rect()
					.SetName(partKeys[i])
					.Style("width:100%;height:0.1sh;")
					.OnTap((s, e) => Select(index))
					.AppendTo(this) as Rect;
				// Rows are 0.1 sh tall and start 0.11 apart, leaving a 0.01 gap: tops at 0, 0.11
				// and 0.22.
				part.top = new ScreenHeight(i * 0.11f);
				new Label(new ScreenHeight(0.04f), Font.TextAlign.center, Font.TextVAlign.middle)
					.SetText(Localization.GetStringOrNull(partKeys[i]) ?? partNames[i])
					.Style("width:90%;height:100%;center:0px;")
					.IgnoreEvents(true)
					.AppendTo(part);
				changedMarks[i] = new Rect()
					.Style("width:0.02sh;height:0.02sh;right:0.01sh;top:0.01sh;color:#f8cb43;")
					.IgnoreEvents(true)
					.AppendTo(part) as Rect;
				changedMarks[i].Hide();
				parts[i] = part;
			}
			Recolor();
			// Sets the marks from the current car right away, so a pending preview is visible as
			// soon as the panel opens.
			UpdateSlotChanging();
		}

		public int selectedPart
		{
			get { return selected; }
		}

		void Select(int index)
		{
			if (index == selected)
				return;
			selected = index;
			Recolor();
			if (onPartChanged != null)
				onPartChanged(index);
		}

		void Recolor()
		{
			for (int i = 0; i < parts.Length; i++)
				parts[i].color = i == selected ? selectedColor : partColor;
		}

		/// <summary>Marks the parts of the selected car whose previewed paint is not applied yet.</summary>
		public void UpdateSlotChanging()
		{
			Car car = Car.selected;
			if (car == null)
				return;
			SetMark(0, car.paint_Body_Temporary != null);
			SetMark(1, car.paint_Wheel_Temporary != null);
			SetMark(2, car.paint_Wheel2_Temporary != null);
		}

		void SetMark(int index, bool changed)
		{
			if (changed)
				changedMarks[index].Show();
			else
				changedMarks[index].Hide();
		}
	}
}
