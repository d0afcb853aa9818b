using System;
using System.Collections.Generic;
using DB.Cars;
using LanteTra;
using LanteTra.UI;
using UnityEngine;
using Rect = LanteTra.UI.Rect;

namespace DB.GUI.Garage.Painting
{
	/// <summary>
	/// Bottom strip of the paint samples of one finish, each shown in its colour. Tapping a sample
	/// previews it (onPaintChanged); the apply button, shown while a previewed sample is not the
	/// part's saved paint, applies it (onPaintAplayed). A locked finish shows its samples dimmed
	/// and they cannot be picked.
	/// </summary>
	public class PaintSwitcher : Rect
	{
		public event Action<Paint> onPaintChanged;
		public event Action<Paint> onPaintAplayed;

		readonly Rect strip;
		readonly NotificationButton applyButton;
		readonly List<Paint> samples = new List<Paint>();
		readonly List<Rect> tiles = new List<Rect>();
		Paint previewed;
		int savedSample = -1;
		bool partitionOpen;

		public PaintSwitcher()
		{
			SetName("PaintSwitcher");
			Style("width:100%;height:0.3sh;bottom:0px;").AppendToRoot();

			strip = new Rect()
				.Style("width:100%;height:0.14sh;bottom:0.02sh;color:#000a;")
				.AppendTo(this) as Rect;

			applyButton = new NotificationButton(Localization.GetStringOrNull("painting.apply") ?? "Paint", Apply);
			applyButton.Style("center:0px;top:0px;").AppendTo(this);
			applyButton.Hide();
		}

		/// <summary>Shows the samples of a finish; selectedSample is the one to mark (the part's paint), or -1.</summary>
		public void ChangePaintSet(PaintPartition partition, int selectedSample)
		{
			strip.Empty();
			tiles.Clear();
			samples.Clear();
			partitionOpen = Paint.IsUnlocked(partition);
			List<Paint> list = Paint.GetPartitionSamples(partition);
			if (list != null)
				samples.AddRange(list);

			float step = 0.12f;
			float start = -(samples.Count - 1) * step / 2f;
			for (int i = 0; i < samples.Count; i++)
			{
				int index = i;
				// Drawn in the sample's colour (a plain Rect draws nothing).
				Rect tile = new TexturedRect()
					.SetName("paint_" + samples[i].sample)
					.Style("width:0.1sh;height:0.1sh;middle:0px;")
					.OnTap((s, e) => Tapped(index))
					.AppendTo(strip) as Rect;
				tile.center = new ScreenHeight(start + i * step);
				tile.color = samples[i].color;
				tile.opacity = partitionOpen ? 1f : 0.35f;
				tiles.Add(tile);
			}
			savedSample = selectedSample;
			previewed = null;
			Highlight(selectedSample);
			applyButton.Hide();
		}

		void Tapped(int index)
		{
			if (!partitionOpen || index >= samples.Count)
				return;
			Paint paint = samples[index];
			if (previewed != null && previewed.sample == paint.sample)
				return;
			previewed = paint;
			Highlight(paint.sample);
			if (paint.sample != savedSample)
				applyButton.Show();
			else
				applyButton.Hide();
			if (onPaintChanged != null)
				onPaintChanged(paint);
		}

		void Apply()
		{
			if (previewed == null || previewed.sample == savedSample)
				return;
			savedSample = previewed.sample;
			applyButton.Hide();
			if (onPaintAplayed != null)
				onPaintAplayed(previewed);
		}

		/// <summary>The marked sample is drawn larger than the others.</summary>
		void Highlight(int sample)
		{
			for (int i = 0; i < tiles.Count; i++)
			{
				float size = samples[i].sample == sample ? 1.25f : 1f;
				tiles[i].scale = new Vector2(size, size);
			}
		}
	}
}
