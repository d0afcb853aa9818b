/*
 * A gearbox settings screen. It builds ranges from the selected car's transmission parameters,
 * then a graph and sliders. Each slider change is pushed to the car at once and redrawn on the
 * graph, and an action bar applies, reverts or starts a test drive.
 */
using UnityEngine;

using LanteTra.UI;
using DB.Cars;
using DB;

using System;

namespace DB.GUI.Garage.Settings.Gearbox
{
	public class GearboxTB: SettingsTB
	{
		SlidersBar sliders;
		TransmissionGraph graph;

		TransmissionParams transmission;
		GearboxSettingsRanges settingsRanges;

		public GearboxTB()
		{
			// Init must run first because CreateGraph and CreateSliders both read settingsRanges;
			// the graph must exist before the slider callback can fire.
			Init();

			CreateShadeContent();
			CreateTitleLabel(LanteTra.Localization.GetString("settings.gui.gbxTitle"));
			CreateGraph();
			CreateSliders();
			CreateActionBar();
		}

		void CreateSliders()
		{
			sliders = new SlidersBar(settingsRanges, activeSettings.gearbox);
			sliders.Style("center:0.3736sh;top:0.1115sh;")
				.AppendTo(container);

			// Changes go to the car as they happen, without waiting for apply.
			sliders.onChanged = delegate(GearboxSettings newSettings)
			{
				Car.selected.Settings_ChangeGearbox(newSettings);
				graph.UpdateArrows(newSettings);
			};
		}

		void CreateGraph()
		{
			graph = new TransmissionGraph(settingsRanges, activeSettings.gearbox);
			graph.Style("center:-0.27sh;top:0.08sh;")
				.AppendTo(container);
		}

		void Init()
		{
			transmission = Car.selected.transmissionParams;
			settingsRanges = new GearboxSettingsRanges(transmission);
		}

		/// <summary>
		/// Re-reads activeSettings so the sliders and graph match it again after a revert.
		/// </summary>
		void UpdateSettings()
		{
			GearboxSettings settings = activeSettings.gearbox;

			sliders.UpdateSettings(settings);
			graph.UpdateArrows(settings);
		}

		void CreateActionBar()
		{
			new ActionBar()
				.SetActionHandler(ActionsHandler)
				.AppendTo(container);
		}

		void ActionsHandler(ActionIconType icon)
		{
			switch(icon)
			{
			// Commits the settings and then leaves the screen.
			case ActionIconType.apply:
				Car.selected.Settings_Applay();
				LanteTra.Environment.current.Escape(true);
				break;

			case ActionIconType.revert:
				Car.selected.Settings_Revert();
				UpdateSettings();
				break;

			case ActionIconType.testdrive:
				StartTestDrive();
				break;
			}
		}

		public override void Remove()
		{
			base.Remove();
		}
	}
}
