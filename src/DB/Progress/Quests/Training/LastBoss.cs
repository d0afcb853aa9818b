/*
 * A hidden training quest that reacts to a lost boss race and later shows a shop offer. When the
 * player loses a boss race while region 0's ladder level is above 7, RaceEnded only sets
 * needShowAction. The next change to the map view then adds the region 1 finish quest, shows the
 * gt86 shop action with its preview window, and completes the quest. As a result, the offer
 * appears once the map opens, not when the race ends. Init subscribes both handlers and Remove
 * unsubscribes them.
 */
using DB.Events;
using DB.Activty;
using System;
using DB.Progress.Quests;
using DB.PremiumShop.Actions;
using DB.Events.BossDialogueSystem;
using DB.Events.Parts;
using DB.GUI;
// using DB.Localization; (no such namespace in this version)
using DB.View.Parse;
// using DB.GUI.Scripts; (no such namespace in this version)
using LanteTra.Common;
using LanteTra.UI;
using LanteTra.UI.Animations;
using UnityEngine;
using DB.GUI.Garage.Tuning;
using DB.Cars.Tunings;
using DB.GUI.Garage.Perks;
using DB.Cars.Upgrades;
using DB.GUI.Garage.Cars;
using DB.Players.Profiles;
using System.Collections.Generic;
using DB.GUI.Tutorial;
// using DB.GUI.Configuration.Graphics; (no such namespace in this version)
using DB.GUI.Startup;
using DB.GUI.Servers;
using DB.GUI.Shortcuts;
using DB.View;
using LanteTra.Communication;
using DB.GUI.Negotiation;

namespace DB.Progress.Quests.Training
{
	public class LastBoss : HiddenQuest
	{
		public LastBoss() : base(QuestID.training_LastBoss) {
		}

		public override void Init() {
			base.Init();

			Manager.onEnvironmentStateChanged += OnEnvironmentStateChanged;
			Manager.onRaceEnded += RaceEnded;
			mainScenario = Quest.GetExisting<GloabelTrainingScript>();
		}

		bool needShowAction;
		GloabelTrainingScript mainScenario;
		void OnEnvironmentStateChanged(Environment_StateChanged evnt) {
			if(!(evnt.environment is Environments.MapViewNew))
				return;

			// The flag is cleared first, so a later map-view change cannot repeat the offer or
			// complete the quest twice.
			if(needShowAction) {
				needShowAction = false;

				Quest.AddQuest(QuestID.region_1_FinishQuest);
				ShopAction action = ShopAction.Create(ShopActionID.cars_gt86);
				ShopAction.AddAction(action);
				ShopAction.CreatePreviewWindow(action);
				Complite();
			}
		}

		void RaceEnded(Race_Ending evnt) {
			if(!(evnt.race.activity is Activity_Boss))
				return;

			// A won boss race leaves the flag unchanged.
			if(!evnt.state.winner) {
				var currentLadder = Activty.Region.Get(0).currentLadderLevel;
				// For example, a ladder level of 8 after a lost boss race sets the flag, while
				// level 7 does not.
				if(currentLadder > 7) {
					needShowAction = true;
				}
			}
		}

		public override void Complite() {
			base.Complite();
		}

		protected override void Remove() {
			base.Remove();

			Manager.onEnvironmentStateChanged -= OnEnvironmentStateChanged;
			Manager.onRaceEnded -= RaceEnded;
		}

	}
}
