using System;
using LanteTra;
using LanteTra.UI;
using UnityEngine;
using Rect = LanteTra.UI.Rect;

namespace DB.GUI
{
	/// <summary>
	/// A row of tabs, one per partition name, of which one is selected. Tapping a tab selects it
	/// and raises onPartitionChanged with its index; ChangePartition selects from code without
	/// raising it. While locked, taps are ignored.
	/// </summary>
	public class PartitionSelector : Rect
	{
		public event Action<int> onPartitionChanged;

		Rect[] tabs;
		Label[] labels;
		int selected = -1;
		bool _locked;

		static readonly Color tabColor = new Color(0f, 0f, 0f, 0.6f);
		static readonly Color selectedColor = new Color(0.9f, 0.45f, 0.05f, 0.9f);

		public PartitionSelector(string[] partitionNames)
		{
			if (partitionNames == null)
				throw new ArgumentNullException("partitionNames");
			SetName("PartitionSelector")
				.Style("width:100%;height:0.07sh;top:0.13sh;");

			tabs = new Rect[partitionNames.Length];
			labels = new Label[partitionNames.Length];
			float tabWidth = partitionNames.Length == 0 ? 0f : 100f / partitionNames.Length;
			for (int i = 0; i < partitionNames.Length; i++)
			{
				int index = i;
				Rect tab = new Rect()
					.SetName("partition_" + i)
					.Style("height:100%;")
					.OnTap((s, e) => TabTapped(index))
					.AppendTo(this) as Rect;
				tab.width = tabWidth.percent();
				tab.left = (tabWidth * i).percent();
				tab.color = tabColor;

				labels[i] = new Label(0.04f.sh(), LanteTra.UI.Font.TextAlign.center, LanteTra.UI.Font.TextVAlign.middle)
					.SetText(partitionNames[i])
					.Style("width:100%;height:100%;color:#ddd;")
					.IgnoreEvents(true)
					.AppendTo(tab) as Label;
				tabs[i] = tab;
			}
		}

		/// <summary>Locked tabs are dimmed and do not answer taps.</summary>
		public bool locked
		{
			get { return _locked; }
			set
			{
				_locked = value;
				opacity = value ? 0.5f : 1f;
			}
		}

		/// <summary>Selects a tab without raising onPartitionChanged (the caller already knows).</summary>
		public void ChangePartition(int index)
		{
			if (index < 0 || index >= tabs.Length)
				throw new ArgumentOutOfRangeException("index");
			if (selected >= 0)
			{
				tabs[selected].color = tabColor;
				labels[selected].Style("color:#ddd;");
			}
			selected = index;
			tabs[selected].color = selectedColor;
			labels[selected].Style("color:#fff;");
		}

		void TabTapped(int index)
		{
			if (_locked || index == selected)
				return;
			ChangePartition(index);
			if (onPartitionChanged != null)
				onPartitionChanged(index);
		}
	}
}
