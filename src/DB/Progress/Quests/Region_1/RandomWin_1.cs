/*
 * Scripts the first random-race training: one WinRandom step counts wins, and its correntCount,
 * from 0 to 3, picks how each race is set up. Init hooks six Manager events and Remove unhooks the
 * same six. Through them the quest highlights random-activity icons, seeds a fixed item into the
 * random reward pool, gives race member 1 a PowerAndGripBonus, forces which reward card opens, and
 * logs metrics. Finish grants whichever of tank, impeller or clamp is still unopened, queues the
 * next quest, and sets a flag that shows a completion dialog when the map view next becomes
 * active.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using DB;
using DB.GUI;
using DB.Activty;
using DB.Progress.Quests.Steps.Race;
using DB.Events;
using DB.Environments;
using DB.Physic.Car.Modificators;
using LanteTra;
using Environment = LanteTra.Environment;

namespace DB.Progress.Quests.Region_1
{
	public class RandomWin_1 : VisibleQuest
	{
		/// <summary>
		/// Kept so every handler can read correntCount, the random wins counted so far, which
		/// selects the per-race scripting.
		/// </summary>
		WinRandom raceWinStep;
		/// <summary>
		/// Set in Finish and cleared by OnEnvironmentStateChanged, so the completion dialog appears
		/// once, on the first map activation after Finish.
		/// </summary>
		bool needShowWinDialog = false;
		
		public RandomWin_1() :  base(QuestID.region_1_RandomWin_1, QuestType.important)
		{
			base.SetName("quest.name.region_1.randomWin_1");
			
			raceWinStep = new WinRandom(this, 4, -1);
			QuestStep[] steps = new QuestStep[] {
				raceWinStep
			};
			base.SetSteps(steps);
			
			ProgressReward[] reward = new ProgressReward[] {
				new Rewards.Resources(ResourceID.filter, 1),
				new Rewards.Resources(ResourceID.bolt, 1),
				new Rewards.Fuel(5)
			};
			
			base.SetReward(reward);
		}
		
		public override string iconName { 
			get { 
				return "race";
			}
		}
		
		public override void BeginExecution()
		{
			base.GoToCitymap();
			
			Metrics.LogEvent("quests", new MetricEventParam("firstRandom", "beginExecute"));
		}
		
		public override void AfterCreate()
		{
			base.AfterCreate();
			
			Region reg = Region.Get(0);
			reg.RerollRandomActivity(null);
			
			Metrics.LogEvent("quests", new MetricEventParam("firstRandom", "begin"));
		}
		
		public override void Complite()
		{
			base.Complite();	

			MetaData.GameMetaData.milestones.Reach("First Quest Complited");

			Metrics.LogEvent("quests", new MetricEventParam("firstRandom", "complited"));
		}
		
		public override void Finish()
		{
			base.Finish();
			
			Quest.AddQuest(QuestID.region_1_TireHeating_1);
			
			// Fallback for the scripted rewards: any of these resources still not opened is logged
			// as CRITICAL and granted once here.
			ResourceID[] resources = new ResourceID[]{ ResourceID.tank, ResourceID.impeller, ResourceID.clamp };
			foreach (ResourceID resId in resources)
			{
				Resource res = Resource.GetResource(resId);
				if (!res.opened)
				{
					Metrics.LogEvent("CRITICAL", new MetricEventParam("resource_not_gived", "res_" + res.id));
					res.AddCount(1, ResourceSource.quest);
				}
			}

			Metrics.LogEvent("quests", new MetricEventParam("firstRandom", "finished"));
			MetaData.GameMetaData.milestones.Reach("First Quest Finished");


			needShowWinDialog = true;
		}
		
		public override void Init()
		{
			base.Init();
			Manager.onMapRegionPrepareToShow += RegionMapPrepareToShow;
			Manager.onRandomActivityInitialyzing += RandomActivityPrepare;
			Manager.onRaceBagin += BeginRace;
			Manager.onRacePlayerPrepare += RacePlayerPrepare;
			Manager.onRaceEnded += RaceEnded;
			Manager.onEnvironmentStateChanged += OnEnvironmentStateChanged;
		}

		
		void RaceEnded (Race_Ending evnt)
		{
			if (evnt.race.activity is Activity_Random)
			{
				Metrics.LogEvent("quests", new MetricEventParam("firstRandom", 
					new MetricEventParam("raceEndedRandom", 
						new MetricEventParam("step_" + raceWinStep.correntCount, evnt.state.winner ? "win" : "lose"))));
			}
			else if (evnt.race.activity is Activity_Ladder) 
			{
				Metrics.LogEvent("quests", new MetricEventParam("firstRandom", 
					new MetricEventParam("raceEndedLadder", 
						new MetricEventParam("step_" + raceWinStep.correntCount + " L:" + (evnt.race.activity as Activity_Ladder).currentStep, 
							evnt.state.winner ? "win" : "lose"))));
			}
		}

		void OnEnvironmentStateChanged(Environment_StateChanged evnt) 
		{
			if (evnt.environment is MapViewNew)
			{
				if (evnt.state == Environment.State.Active)
				{
					Metrics.LogEvent("quests", new MetricEventParam("firstRandom", 
						new MetricEventParam("openMap", "step_" + raceWinStep.correntCount)));
				}

				if (evnt.state == Environment.State.Active && needShowWinDialog) 
				{
					needShowWinDialog = false;

					DialogWindow dialog = null;

					float time = Time.realtimeSinceStartup;

					dialog = new DialogWindow("training/training.firstQuest.complited", 
						()=> 
						{
							// The delay is 0.1 s minus the time elapsed before the creation
							// callback runs; e.g. a callback after 0.03 s waits 0.07 s on a Timer,
							// while one after 0.1 s or more starts the dialog at once.
							float delay = 0.1f - (Time.realtimeSinceStartup - time);
						
							dialog.BindEvents((int v)=>{}, null);
							if (delay <= 0)
								dialog.Start();
							else
								new Timer(delay, dialog.Start, "RandomWin_1.OnEnvironmentStateChanged", false, null);
						}
					);
				}
			}
		}
		
		void RegionMapPrepareToShow(MapView_RegionPrepareToShow evnt)
		{	
			// Icons are marked only while no win has been counted; after the first counted win
			// they stay plain.
			if (raceWinStep.correntCount > 0){
				return;
			}
			
			List<GUI.CityMap.ActivitiIcon> icons = GUI.Controllers.MapView.current.currentIconList;
			foreach ( GUI.CityMap.ActivitiIcon icon in icons )
			{
				if (icon.activity is Activity_Random)
					icon.SetHighlightMark();
			}
		}
		
		void RandomActivityPrepare (Region_RandomActivityInitialyzing evnt)
		{
			if (evnt.region is Region_A)
			{
				ProgressReward[] rewards = evnt.activity.rewards;
				// Range with int arguments excludes the upper bound, so place is 0, 1 or 2 and the
				// rewards array needs at least three entries. A count above 3 leaves the pool
				// untouched.
				int place = UnityEngine.Random.Range(0, 3);
				switch(raceWinStep.correntCount)
				{
				case 0:
					rewards [place] = new Rewards.Resources(ResourceID.tank, 1);
					break;
				case 1:
					rewards [place] = new Rewards.CollectionItemCardReward(DB.Progress.Collections.CollectionItemID.vinyls, 5);
					break;
				case 2:
					rewards [place] = new Rewards.Resources(ResourceID.impeller, 1);
					break;
				case 3:
					rewards [place] = new Rewards.Resources(ResourceID.clamp, 1);
					break;
				}
			}
		}
		
		void BeginRace(Race_Begin evnt)
		{	
			if (evnt.race.activity is DB.Activty.Activity_Ladder)
			{
				Metrics.LogEvent("quests", new MetricEventParam("firstRandom", new MetricEventParam("raceBeginLadder", "step_" + raceWinStep.correntCount + " L:" + (evnt.race.activity as DB.Activty.Activity_Ladder).currentStep)));
				return;
			}

			if (!(evnt.race.activity is Activity_Random))
				return;
			
			Metrics.LogEvent("quests", new MetricEventParam("firstRandom", new MetricEventParam("raceBeginRandom", "step_" + raceWinStep.correntCount)));

			// Cases 0 to 3 all get the same bonus; a count of 4 or more adds none.
			switch(raceWinStep.correntCount)
			{
			case 0:
			case 1:
			case 2:
			case 3:
				// The modifier goes to the race member at index 1, so the race needs at least two
				// members.
				evnt.race.members[1].physic.AddModificator(new PowerAndGripBonus(0.87f, 160));
				break;
			}
		}
		
		void RacePlayerPrepare (Race_PlayerPrepare evnt)
		{
			if (!(evnt.race.activity is Activity_Random))
				return;
			
			// One card handler per race: the tank lesson on the first race, the collection card on
			// the second, and an impeller or clamp card on the third and fourth, matching the
			// rewards seeded in RandomActivityPrepare.
			switch(raceWinStep.correntCount)
			{
			case 0:
				evnt.player.onRandomCardPreopen += CardsPreopen_SecondCArdTraining;
				break;
			case 1:
				evnt.player.onRandomCardPreopen += CardsPreopen_CollectionCards;
				break;
			case 2:
			case 3:
				evnt.player.onRandomCardPreopen += CardsPreopen_OtherResource;
				break;
			}
		}
		
		void CardsPreopen_CollectionCards(GUI.Race.RaceEnded.RandomCardScreen cardsScreen)
		{
			BigCard[] cards = cardsScreen.cardsGUI;
			foreach (BigCard card in cards)
			{
				if (card.reward.type == RewardType.collection)
				{
					// If no collection card exists, nothing is forced, but the next button is
					// still blocked below.
					cardsScreen.forcedCard = card;
					break;
				}
			}

			cardsScreen.BlockNextButton ();
			bool secondCard = false;
			// secondCard works as a once-only latch: only the first opened card creates the
			// dialog, which starts 3.2 s after its creation callback and unlocks the next button
			// when its event fires.
			cardsScreen.onCardOpened += delegate(GUI.BigCard c) {
				if (secondCard)
					return;
				secondCard = true;
				DialogWindow dialog_Garage = null;
				dialog_Garage = new DialogWindow("training/training.collectionCard.open", ()=> {
					new Timer(3.2f, delegate {
						dialog_Garage.BindEvents((int code) =>{
							cardsScreen.UnlockNextButton();
							MetaData.GameMetaData.milestones.Reach("First Quest Collection");
						}, null);
						dialog_Garage.Start();
					}, "RandomWin_1.CardsPreopen_CollectionCards", false, null);
				});
			};
		}
		
		void CardsPreopen_OtherResource(GUI.Race.RaceEnded.RandomCardScreen cardsScreen)
		{
			BigCard[] cards = cardsScreen.cardsGUI;
			foreach (BigCard card in cards)
			{
				if (card.reward.type == RewardType.resource)
				{
					ResourceID res = (card.reward as Rewards.Resources).resource;
					// Only an impeller or clamp card is forced; the milestone name ends with that
					// resource ID.
					if (res == ResourceID.impeller || res == ResourceID.clamp)
					{
						cardsScreen.forcedCard = card;
						MetaData.GameMetaData.milestones.Reach("First Quest " + res);
						break;
					}
				}

			}
		}

		void CardsPreopen_SecondCArdTraining(GUI.Race.RaceEnded.RandomCardScreen cardsScreen)
		{
			BigCard[] cards = cardsScreen.cardsGUI;
			// Tops gold up to 40, e.g. 25 gold gains 15; at 40 or more nothing is added.
			if (PlayerState.gold < 40)
				PlayerState.AddGold((int)(40 - PlayerState.gold));

			foreach (BigCard card in cards)
			{
				// The first pick is forced onto the first non-resource card; the tank card is
				// forced only after that first opening.
				if (card.reward is Rewards.Resources)
					continue;

				cardsScreen.forcedCard = card;
				break;
			}

			cardsScreen.BlockNextButton ();
			bool secondCard = true;
			// secondCard starts true, so the first opening shows the dialog 0.75 s after its
			// callback and re-forces the tank card; every later opening adds the training_Tuning
			// quest instead.
			cardsScreen.onCardOpened += delegate(GUI.BigCard c) {
				if (!secondCard) {
					Quest.AddQuest(QuestID.training_Tuning);
					return;
				}
				secondCard = false;
				DialogWindow dialog_Garage = null;
				dialog_Garage = new DialogWindow("training/training.secondCard.open", ()=> {
					new Timer(0.75f, delegate {
						dialog_Garage.BindEvents((int code) =>{
						}, null);
						dialog_Garage.Start();
					}, string.Empty, false, null);
				});

				foreach (BigCard card in cards)
				{
					if ((card.reward is Rewards.Resources) && (card.reward as Rewards.Resources).resource == ResourceID.tank){
						cardsScreen.forcedCard = card;
						MetaData.GameMetaData.milestones.Reach("First Quest Tank");
						break;
					}
				}
				
			};
		}
		
		protected override void Remove()
		{
			base.Remove();
			// Unhooks exactly the six handlers added in Init, so the removed quest stops reacting
			// to these events.
			Manager.onMapRegionPrepareToShow -= RegionMapPrepareToShow;
			Manager.onRandomActivityInitialyzing -= RandomActivityPrepare;
			Manager.onRaceBagin -= BeginRace;
			Manager.onRacePlayerPrepare -= RacePlayerPrepare;
			Manager.onRaceEnded -= RaceEnded;
			Manager.onEnvironmentStateChanged -= OnEnvironmentStateChanged;
		}
				
	}
	
}
