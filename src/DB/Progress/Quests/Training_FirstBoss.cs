/*
 * Quest that hides map icons other than ladder, random and event ones, and introduces the region
 * boss once the ladder reaches level 3. The boss dialog opens either while the region map is
 * prepared or, after a ladder step, 1.2 s after the map view loads. Each path checks
 * bossDialogInitiated first. While the dialog runs, all icons ignore events; the boss icon appears
 * 1.5 s after the bound handler fires. Beating the boss completes the quest.
 */
using System;
using System.Collections.Generic;
using DB.Activty;
using DB.Boosters;
using DB.Cards;
using DB.Demonstration.DragRace;
using DB.Events;
using DB.GUI;
using DB.Land;
using LanteTra;
using LanteTra.Common;
using UnityEngine;

using DB.GUI.CityMap;
using DB.GUI.Controllers;
using DB.GUI.Divertissement;
// using DB.Race.Scripts.Stock; (no such namespace in this version)
using DB.GUI.BattleStock;
using DB.Environments;
using DB.Race.Scripts.Drag;
using DB.GUI.Popup;
using DB.GUI.Race.RaceEnded;
using DB.GUI.Garage.Tool;
using DB.GUI.Garage.Actions.CraftActionWindows;
using DB.Cars.Temporary;
// using DB.GUI.BattleStock.Tutorial; (no such namespace in this version)
using DB.Progress;
using DB.GUI.Garage;
using DB.Race.Drag;
using DB.GUI.Raiting;
using DB.Progress.Analitycs;
using DB.Progress.MetaData;
// using DB.Race.Scripts.Drag.Quest; (no such namespace in this version)
using DB.GUI.Banner;
using DB.Cars;
using DB.Race;
using LanteTra.UI;
using DB.Activty.Activity_Event;
// using DB.Garage; (no such namespace in this version)
using DB.Race.Scripts;
using DB.GUI.Brodcast;
// using DB.Progress.Quests.Scripts.Training_FirstRace; (no such namespace in this version)

namespace DB.Progress.Quests
{
	public class Training_FirstBoss:Quest
	{
		List<ActivitiIcon> iconsList;
		BossActivityIcon bossIcon;

		bool needShowDialog;

		public Training_FirstBoss():base(QuestID.raining_FirstBoss)
		{
			Manager.onMapRegionPrepareToShow += RegionMapPrepareToShow;
			Manager.onLadderStepComplited += OnLadderStepComplited;
			Manager.onEnvironmentStateChanged += Manager_onEnvironmentStateChanged;
			Manager.onBossComplited += OnBossComplitd;
		}

		void RegionMapPrepareToShow (MapView_RegionPrepareToShow evnt)
		{
			var icons = MapView.current.currentIconList;
			var iconsCount = icons.Count;
			for (int i = 0; i < iconsCount; i++) 
			{
				var icon = icons [i];
				if (icon is LadderActivityIcon||icon is RandomActivityIcon||icon is EventActivityIcon)
					continue;
				
				icons[i].Hide ();
				if (icon is BossActivityIcon)
					bossIcon = icon as BossActivityIcon; 
			}

			// This is the map view's own list, so IgnoreEvents later reaches every icon on it,
			// hidden ones included.
			iconsList = icons;
			// Once the dialog has been started, the boss icon is shown at once; otherwise the
			// icons are frozen and the dialog opens.
			if (evnt.region.currentLadderLevel >= 3) 
			{
				if (bossDialogInitiated)
					bossIcon.Show();
				else {
					iconsList.ForEach (e => e.IgnoreEvents (true));
					ShowBossDialog ();
				}
			}
		}

		void OnLadderStepComplited (Region_LadderStep_Complited evnt)
		{
			// Queued for the next map load only if the dialog has not been started.
			if(evnt.region.currentLadderLevel >= 3)
				needShowDialog = !bossDialogInitiated;
		}

		DialogWindow bossDialog;
		bool bossDialogInitiated;
		void ShowBossDialog()
		{
			// Set before the dialog exists, so any later trigger finds it taken.
			bossDialogInitiated = true;

			var time = Time.realtimeSinceStartup;
			bossDialog = new DialogWindow ("training/training.boss.init",()=>
				{
					// Start waits until at least 0.3 s after creation; for example, 0.1 s elapsed
					// gives a 0.2 s timer.
					var dt = 0.3f - (Time.realtimeSinceStartup-time);
					bossDialog.BindEvents(BossDialogClosed);

					if(dt <= 0)
						bossDialog.Start();
					else
					{
						new Timer(dt,bossDialog.Start,"Training_FirstBoss.Dialog.Start");
					}

				});
		}

		void BossDialogClosed(int code)
		{
			new Timer(1.5f, () => 
				{
					if(bossIcon != null)
					{
						bossIcon.Show();
					}
				}, "Training_FirstBoss.Dialog.Closed");

			// Icons accept events again right away; the boss icon is shown after 1.5 s, and
			// skipped if it was never found.
			iconsList.ForEach (e => e.IgnoreEvents (false));

		}

		void Manager_onEnvironmentStateChanged(Environment_StateChanged evnt)
		{
			if (evnt.environment is MapViewNew && evnt.state == EnvironmentState.loaded) 
			{
				if(needShowDialog && !bossDialogInitiated)
				{
					new Timer (1.2f,() =>
						{
							// Checked again because map preparation during the 1.2 s delay may
							// already have opened the dialog.
							if(!bossDialogInitiated)
								ShowBossDialog();
						},"Training_FirstBoss.Dialog.Show");
				}
			}
		}

		void OnBossComplitd(Region_Boss_Complited evnt)
		{
			Complite ();
		}

		protected override void Remove ()
		{
			base.Remove ();
			Manager.onMapRegionPrepareToShow -= RegionMapPrepareToShow;
			Manager.onLadderStepComplited -= OnLadderStepComplited;
			Manager.onEnvironmentStateChanged -= Manager_onEnvironmentStateChanged;
			Manager.onBossComplited -= OnBossComplitd;
		}
	}
}
