/*
 * Hidden training quest that steers a new player into picking a first car. It replaces the start
 * of a game with a first-car selection environment and adds that same selection after leaving a
 * race. It completes when a car is added, then queues the ladder-race and global-script training
 * quests. Its three Manager handlers are attached in Init and detached in Remove.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
// using DB.Progress.Client.UI; (no such namespace in this version)
using DB.Progress.Rewards;
using DB.Environments;
// using DB.Car.Owned; (no such namespace in this version)
using LanteTra;
using DB.Textures;
using DB.Events;
using DB.Staff;

namespace DB.Progress.Quests.Training
{
 	/***************************************************************************************/
	public class FirstCar : HiddenQuest 
	{
		public FirstCar() : base(QuestID.training_FirstCar)
		{
		}

		public override void Init ()
		{
			base.Init ();

			Manager.onEnvironmentTransition += EnvironmantsTransaction;
			Manager.onBeginGame += OnGameBegin;
			Manager.onCarAdded += AddCarToGarage;
		}

		void AddCarToGarage(Cars_AddToOwn obj)
		{
			// Any car-added event completes the quest, whatever car it carries.
			Complite();
		}

		public override void Complite ()
		{
			base.Complite();
			Quest.AddQuest(QuestID.training_LadderRace);
			Quest.AddQuest(QuestID.training_GlobalScript);
		}
	
		void OnGameBegin(Common_BeginGame evnt)
		{
			// The begin-game event is cancelled, and the switch to FirstCarSelect is deferred
			// until after the current update.
			evnt.Cancel();
			LanteTra.Application.ExecuteAfterUpdate(delegate() {
				GUI.Preloader.current.SetStatusText(Localization.GetString("startWindow.beginCareer"));
				GUI.Preloader.current.Cut();
				LanteTra.UI.SoundManager.ReleaseSharedListener();
				LanteTra.Environment.PopEnvironment();
				FirstCarSelect env = new FirstCarSelect(true);
				LanteTra.Environment.PushEnvironment(env);
			});
		}

		void EnvironmantsTransaction(Environment_Transition evnt)
		{
			if (evnt.from is Environments.Race)
			{
				// Leaving a race inserts the selection into the transition, built with false
				// rather than the true used at game start.
				FirstCarSelect env = new FirstCarSelect(false);
				evnt.InsertEnvironment(env);
			}
		}

        protected override void Remove()
        {
            base.Remove();

			Manager.onEnvironmentTransition -= EnvironmantsTransaction;
			Manager.onCarAdded -= AddCarToGarage;
			Manager.onBeginGame -= OnGameBegin;
        }
	}
}
