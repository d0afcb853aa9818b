/*
 * Quest that replaces the normal game start with a scripted first drag race, then sends the player
 * to the garage. From construction until Remove it listens for the begin-game event and cancels
 * it. On the next update it swaps the current environment for the race. When the race ends, it
 * pushes a preload buffer, starts loading the garage and completes, which sets the career-started
 * flag and adds the first-race training quest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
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
using System.Linq;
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
using LanteTra.UI;
using DB.GUI.Izvvestia;
using System.Text;
// using DB.Garage; (no such namespace in this version)
using DB.GUI.Brodcast;
using DB.GUI.Promo;
using OwnerGarage = DB.Environments.OwnerGarage;
namespace DB.Progress.Quests
{
	public class CareerBegin:Quest
	{
		public CareerBegin():base(QuestID.career_Begin, QuestType.additional, true)
		{
			Manager.onBeginGame += OnGameBegin;
		}

		void OnGameBegin(Common_BeginGame evnt)
		{
			// Cancelling stops the default start; the race setup is deferred until after the
			// current update.
			evnt.Cancel ();

			LanteTra.Application.ExecuteAfterUpdate (() => 
			{
				Metrics.LogEvent ("quest", new MetricEventParam[]{
					new MetricEventParam("training",
						new MetricEventParam("begin","start")
					)
				}
				);

				Preloader.current.SetStatusText ("Подготовка к началу карьеры");

				// A drag quest on the region 1 docks map, driven by the career-start script; its
				// activity reports the result to RaceEnded.
				var a = new Activity ();
				var r = new DB.Race.Drag.Drag_Quest (a);
				r.raceMap = Race.Map.Create (Race.MapID.region_1_Docks);
				r.dragScript = new Race.Scripts.Drag.Quests.Begin_Career (r);
				a.onRaceEnded += RaceEnded;

				SoundManager.ReleaseSharedListener ();
				Preloader.current.Cut ();
				// The top environment is popped before the race is pushed, so the race takes its
				// place rather than sitting above it.
				LanteTra.Environment.PopEnvironment ();

				var race = DB.Environments.Race.Create (r);
				LanteTra.Environment.PushEnvironment (race);

			});
		}

		void RaceEnded(bool win)
		{
			var preEnv = new PreloadBuffer (false);
			LanteTra.Environment.PushEnvironment (preEnv);
			// As at a normal start: the garage takes over the buffer's preloader and drops it
			// after a moment.
			OwnerGarage.LoadGarage ((garage) =>
			{
				garage.gui.rootNode.Append (preEnv.preloader);
				new LanteTra.Timer (1.5f, preEnv.preloader.Remove, "CareerBegin.LoadGarage");
			});

			Complite ();
		}

		public override void Init ()
		{
			base.Init ();
		}

		public override void Complite ()
		{
			base.Complite ();

			GameProgress.SetFlag (ProgressFlag.careerStarted);
			Quest.AddQuest (QuestID.training_FirstRace);
		}

		protected override void Remove ()
		{
			base.Remove ();
			Manager.onBeginGame -= OnGameBegin;
		}

		protected override void ToJSON (StringBuilder stream)
		{
			base.ToJSON (stream);
			// The leading comma joins this fixed pair onto the fields base.ToJSON wrote.
			stream.Append (",\"foo\":\"bar\"");
		}
	}
}
