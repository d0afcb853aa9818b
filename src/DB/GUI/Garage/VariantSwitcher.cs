using System;
using System.Collections.Generic;
using DB.Cars;
using LanteTra;
using LanteTra.UI;
using UnityEngine;
using Font = LanteTra.UI.Font;
using Rect = LanteTra.UI.Rect;

namespace DB.GUI.Garage
{
	/// <summary>
	/// Strip of the variants of one part (a styling slot's variants, or the rims of a wheel
	/// partition) with an apply button. Tapping a variant previews it (onVariantChanged); the apply
	/// button, shown while the previewed variant is not the installed one, installs it
	/// (onVariantAplayed); a styling variant not yet bought is installed once its buy window is
	/// paid. Both pass the variant's id. Locked, it ignores taps.
	/// </summary>
	public class VariantSwitcher : Rect
	{
		public event Action<int> onVariantChanged;
		public event Action<int> onVariantAplayed;

		readonly Rect strip;
		readonly NotificationButton applyButton;
		readonly List<int> ids = new List<int>();
		readonly List<Rect> tiles = new List<Rect>();
		readonly List<bool> opened = new List<bool>();
		StylingVariantDescription[] stylingVariants;
		StylingSlots stylingSlot;
		int current = -1;
		int installed = -1;
		bool _locked;

		static readonly Color tileColor = new Color(0f, 0f, 0f, 0.6f);
		static readonly Color selectedColor = new Color(0.9f, 0.45f, 0.05f, 0.9f);
		static readonly Color closedColor = new Color(0.25f, 0.25f, 0.25f, 0.6f);

		/// <summary>A switcher on the GUI root (its owner removes it).</summary>
		public VariantSwitcher() : this(null)
		{
			AppendToRoot();
		}

		/// <summary>A switcher for a toolkit, which appends it to its container.</summary>
		public VariantSwitcher(Toolkit owner)
		{
			SetName("VariantSwitcher");
			Style("width:100%;height:0.3sh;bottom:0px;");

			strip = new Rect()
				.Style("width:100%;height:0.14sh;bottom:0.02sh;")
				.AppendTo(this) as Rect;

			applyButton = new NotificationButton(Localization.GetStringOrNull("garage.variant.apply") ?? "Install", Apply);
			applyButton.Style("center:0px;top:0px;").AppendTo(this);
			applyButton.Hide();
		}

		public bool locked
		{
			get { return _locked; }
			set
			{
				_locked = value;
				opacity = value ? 0.6f : 1f;
			}
		}

		/// <summary>The variants of a styling slot of the selected car; selectedVariant is the installed one.</summary>
		public void ChangeVariantSet(StylingSlots slot, int selectedVariant)
		{
			var names = new List<string>();
			var open = new List<bool>();
			ids.Clear();
			Car car = Car.selected;
			StylingVariantDescription[] variants = car == null ? null : car.prefab.stylingVariant[(int)slot];
			stylingVariants = variants;
			stylingSlot = slot;
			if (variants != null)
			{
				ulong available = DB.Cars.Styling.GetAvailable(car.prefab.model, slot);
				for (int i = 0; i < variants.Length; i++)
				{
					int id = variants[i].variantId;
					ids.Add(id);
					names.Add((i + 1).ToString());
					// Variant 0 is the factory part, always there.
					open.Add(id == 0 || (id < 64 && (available & (1UL << id)) != 0));
				}
			}
			Build(names, open, selectedVariant);
		}

		/// <summary>The rims of a wheel partition; selectedWheel is the installed rim's id, or -1.</summary>
		public void ChangeVariantSet(WheelsPartition partition, int selectedWheel)
		{
			var names = new List<string>();
			var open = new List<bool>();
			ids.Clear();
			stylingVariants = null;
			List<WheelDescription> wheels = DB.Cars.Wheels.GetWheelsByPartition(partition);
			if (wheels != null)
			{
				for (int i = 0; i < wheels.Count; i++)
				{
					ids.Add(wheels[i].id);
					names.Add((i + 1).ToString());
					open.Add(wheels[i].opened);
				}
			}
			Build(names, open, selectedWheel);
		}

		void Build(List<string> names, List<bool> open, int selected)
		{
			strip.Empty();
			tiles.Clear();
			opened.Clear();
			opened.AddRange(open);
			float step = 0.15f;
			float start = -(ids.Count - 1) * step / 2f;
			for (int i = 0; i < ids.Count; i++)
			{
				int index = i;
				// Drawn in its colour (a plain Rect draws nothing), so `tree` shows where to tap.
				Rect tile = new TexturedRect()
					.SetName("variant_" + ids[i])
					.Style("width:0.13sh;height:0.13sh;middle:0px;")
					.OnTap((s, e) => Tapped(index))
					.AppendTo(strip) as Rect;
				tile.center = new ScreenHeight(start + i * step);
				tile.color = open[i] ? tileColor : closedColor;
				new Label(new ScreenHeight(0.04f), Font.TextAlign.center, Font.TextVAlign.middle)
					.SetText(names[i])
					.Style("width:100%;height:100%;")
					.IgnoreEvents(true)
					.AppendTo(tile);
				tiles.Add(tile);
			}
			installed = selected;
			current = selected;
			Highlight();
			applyButton.Hide();
		}

		void Tapped(int index)
		{
			if (_locked || index >= ids.Count || ids[index] == current)
				return;
			current = ids[index];
			Highlight();
			if (current != installed)
				applyButton.Show();
			else
				applyButton.Hide();
			if (onVariantChanged != null)
				onVariantChanged(current);
		}

		void Apply()
		{
			if (_locked || current < 0 || current == installed)
				return;
			int index = ids.IndexOf(current);
			if (stylingVariants != null && !opened[index])
				new Styling.BuyNotification(stylingVariants[index], stylingSlot, Install);
			else
				Install(current);
		}

		/// <summary>Installs the variant: the previewed one, or one its buy window has just sold.</summary>
		void Install(int id)
		{
			installed = id;
			opened[ids.IndexOf(id)] = true;
			applyButton.Hide();
			if (onVariantAplayed != null)
				onVariantAplayed(id);
		}

		void Highlight()
		{
			for (int i = 0; i < tiles.Count; i++)
			{
				if (ids[i] == current)
					tiles[i].color = selectedColor;
				else
					tiles[i].color = opened[i] ? tileColor : closedColor;
			}
		}
	}
}
