/*
 * Quest that takes the player through five stages of collecting resource cards in region A. Each
 * stage lists the resources to gather and the ladder level at which they start to drop. Random
 * activities get a card for the first resource not yet collected, and the card screen forces a
 * matching card after repeated misses. Gaining a listed resource sets its bit in stageMask;
 * filling every bit advances the stage. Finishing stage 1 also swaps the region's event activity
 * for a fixed swap race with dialogs, and finishing stage 4 completes the quest.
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
// using DB.Race.Scripts.Drag.Quest; (no such namespace in this version)
using DB.GUI.Banner;
using DB.Cars;
using DB.Race;
using LanteTra.UI;
using DB.Activty.Activity_Event;
using System.Text;
// using DB.Garage; (no such namespace in this version)
using DB.Race.Scripts;
using DB.GUI.Brodcast;
// using DB.Progress.Quests.Scripts.Training_FirstRace; (no such namespace in this version)

namespace DB.Progress.Quests
{
	public class Farm_Resources:Quest
	{
		/// <summary>
		/// Starts at 1 so the JSON default of 1 reads back as disabled. overrided puts this quest's
		/// swap race on the event icon.
		/// </summary>
		enum EventActivityState
		{
			disabled = 1,
			overrided,
			enabled
		}

		EventActivityState eventActivityState;

		int currentStage;
		/// <summary>
		/// Bit i is set once stageResource[i] has been gained in the current stage; cleared on each
		/// stage advance.
		/// </summary>
		int stageMask;
		ResourceID[] stageResource;
		int minLadderLevel;

		bool needShowDialog;
		bool needShowDialog2;
		bool raceWin;

		EventActivityIcon eventIcon;
		Activity_Event_Swap swapActivity;

		/// <summary>
		/// Counts matching resource cards seen since the last gain of a stage resource. ToJSON does
		/// not write it, so it restarts at 0 after loading.
		/// </summary>
		int failsCount;


		public Farm_Resources():base(QuestID.training_farmResources)
		{
			eventActivityState = EventActivityState.disabled;
		}

		public override void Init ()
		{
			base.Init ();

			GetResousesList ();

			Manager.onRandomActivityInitialyzing += RandomActivityPrepare;
			Manager.onResourceCountChanged += ResourceCountChanged;
			Manager.onLadderStepComplited += LadderStepComlited;
			Manager.onRacePlayerPrepare += RacePlayerPreparing;
			Manager.onMapRegionPrepareToShow += RegionMapPrepareToShow;
			Manager.onEnvironmentStateChanged += Manager_onEnvironmentStateChanged;
		}

		void Manager_onEnvironmentStateChanged (Environment_StateChanged evnt)
		{
			if (evnt.environment is MapViewNew && evnt.state == EnvironmentState.loaded)
			{
				// At most one dialog per map load. The intro goes first if both are pending, and
				// each flag is cleared when its dialog is created.
				if(needShowDialog) 
				{
					DialogWindow eventDialog = null;

					var time = Time.realtimeSinceStartup;

					eventDialog = new DialogWindow ("training/firstEvent.Intro",()=>
					{

						// The dialog starts no sooner than 0.6 s after creation. If this callback
						// runs 0.25 s later, a 0.35 s timer starts it; at 0.6 s or more it starts
						// at once.
						var dt = 0.6f - (Time.realtimeSinceStartup-time);
						eventDialog.BindEvents(code=>
							{

								new Timer(0.7f,eventIcon.TapAction,"Farm_Resources.N1");
							
							});
						
						if(dt <= 0)
						eventDialog.Start();
						else
						{
							new Timer(dt,eventDialog.Start,"Farm_Resources.N2");
						}

					});

					needShowDialog = false;
				}else if(needShowDialog2) 
				{
					DialogWindow eventDialog = null;

					var time = Time.realtimeSinceStartup;

					eventDialog = new DialogWindow ("training/firstEvent.Ending",()=>
					{
						var dt = 0.6f - (Time.realtimeSinceStartup-time);

						eventDialog.BindEvents(code=>
							{
								DB.Progress.MetaData.GameMetaData.rateGame.lastRateRequest = Statistics.ingameTime;
								DB.Progress.MetaData.GameMetaData.rateGame.state = DB.Progress.MetaData.RateState.inProgress;
								new RateUsWindow ();
							});


						// The closing dialog starts from state 0 after a won swap race and from
						// state 1 after a lost one.
						int startDialogState = raceWin?0:1;
						if(dt <= 0)
							eventDialog.Start(startDialogState);
						else
						{
							new Timer(dt,()=>
								{
									eventDialog.Start(startDialogState);
								},"Farm_Resources.N3");
						}



					});

					needShowDialog2 = false;
				}
			}
		}

		void RegionMapPrepareToShow (MapView_RegionPrepareToShow evnt)
		{
			var icons = MapView.current.currentIconList;
			var iconsCount = icons.Count;
			for (int i = 0; i < iconsCount; i++) 
			{
				var icon = icons [i];
				if (icon is EventActivityIcon) 
				{
					eventIcon = icon as EventActivityIcon; 

				}
			}

			// enabled needs no case: the icon is left as the region set it.
			switch (eventActivityState) {
			case EventActivityState.disabled:
				eventIcon.Hide ();
				break;
			case EventActivityState.overrided:

				OverrideEventActivity ();

				break;
			}
		}

		void OverrideEventActivity()
		{
			// Built once and reused. It is not saved, so after loading with state overrided it is
			// rebuilt when the region map is next prepared.
			if (swapActivity == null) {
				swapActivity = new Activity_Event_Swap ();
				swapActivity.randomSeed = UnityEngine.Random.seed;
				swapActivity.cardsAreRandom = false;
				swapActivity.bonusCards = new BonusCard[]{
					new ExpaCard (100),
					new SilverCard (8500),
					new BoosterCard (BoosterId.economy_card_T3,2)
				
				};
				swapActivity.opponentCar.path = "carsInstance/region/a/script/first.swap.opponent";
				swapActivity.playerCar.path = "carsInstance/region/a/script/first.swap.player";
				swapActivity.looseMoney = 2000;
				swapActivity.winMoney = 2000;
				swapActivity.winExpa = 30;
				swapActivity.looseExpa = 30;


				// After the swap race the state becomes enabled and region 0's event activity is
				// rerolled. The closing dialog is queued with the result, and the styling upgrade
				// flag is set.
				swapActivity.onRaceEnded += win => 
				{ 
					eventActivityState = EventActivityState.enabled;
					Region.Get (0).RerollEventActivity ();

					needShowDialog2 = true;
					raceWin = win;

					GameProgress.SetFlag(ProgressFlag.partition_available_upgrade_styling);

				};

			}


			// If no live icon is known yet, RegionMapPrepareToShow applies the override when the
			// map is prepared.
			if (eventIcon != null && !eventIcon.removed) {
				eventIcon.Show ();
				eventIcon.SetActivity (swapActivity);
			}
		}

		void RacePlayerPreparing(Race_PlayerPrepare evnt)
		{
			Race.RaceMember player = evnt.player;
			player.onRandomCardPreopen += CardsPreopen;
		}

		void CardsPreopen(GUI.Race.RaceEnded.RandomCardScreen cardsScreen)
		{
			if (stageResource == null)
				return;

			foreach (var bigCard in cardsScreen.cardsGUI) 
			{
				var resourceCard = bigCard.cardInfo as ResourceCard;
				if (resourceCard == null)
					continue;

				for (int i = 0; i < stageResource.Length; i++) 
				{
					if (resourceCard.resourceId == stageResource [i]) {
						// The number of misses allowed grows with the stage but tops out at three.
						// In stage 0 the first matching card only counts and the second is forced;
						// in stages 3 and 4 the fourth is forced, since a failsCount of 3 exceeds
						// 2.
						if (failsCount > currentStage||failsCount > 2) 
						{
							cardsScreen.forcedCar = bigCard;
							// Leaves only the inner loop, so a later matching card on the same
							// screen can replace the forced one.
							break;;
						}

						failsCount++;

					}
				}
			}
		}

		void LadderStepComlited (Region_LadderStep_Complited evnt)
		{
			if(evnt.region is Region_A)
				evnt.region.RerollRandomActivity ();
		}

		/// <summary>
		/// For example, stage 1 needs valveHandler and clamp from ladder level 2. A stage outside 0
		/// to 4 leaves the previous list in place.
		/// </summary>
		void GetResousesList()
		{
			switch (currentStage) 
			{
			case 0:
				{
					stageResource = new ResourceID[]{ ResourceID.processor };
					minLadderLevel = 0;
					break;
				}
			case 1:
				{
					stageResource = new ResourceID[] {ResourceID.valveHandler,ResourceID.clamp};
					minLadderLevel = 2;
					break;
				}
			case 2:
				{
					stageResource = new ResourceID[] { ResourceID.belt, ResourceID.rubber};
					minLadderLevel = 3;
					break;
				}
			case 3:
				{
					stageResource = new ResourceID[] { ResourceID.valve, ResourceID.spacer};
					minLadderLevel = 5;
					break;
				}
			case 4:
				{
					stageResource = new ResourceID[]{ ResourceID.spring, ResourceID.linkRod, ResourceID.lever};
					minLadderLevel = 7;
					break;
				}
			}
		}

		void RandomActivityPrepare(Region_RandomActivityInitialyzing evnt)
		{
			if(evnt.region is Region_A)
			{
				if(evnt.region.currentLadderLevel < minLadderLevel)
					return;

				// Takes the first uncollected resource, but from the third entry on each has a 10%
				// chance of being passed over. In stage 4 with only lever left, one roll in ten
				// adds no card. The card replaces a random bonus slot, 0 to 2.
				for (int i = 0; i < stageResource.Length; i++) 
				{
					if ((stageMask & (1 << i)) != 0)
						continue;

					if (UnityEngine.Random.value < 0.1f && i > 1)
						continue;
					
					var cardIndex = UnityEngine.Random.Range (0,3);

					evnt.activity.bonusCards [cardIndex] = new ResourceCard (stageResource [i]);
					break;
				}
			}
		}

		void ResourceCountChanged(Common_ResourceCountChanging evnt)
		{
			// Only a positive change to a listed resource sets its bit and resets failsCount. Any
			// other change still reruns the completion check.
			bool allComplited = true;
			bool isCurrentResource = false;
			for (int i = 0; i < stageResource.Length; i++) 
			{
				if (stageResource [i] == evnt.resource && evnt.delta > 0) {
					stageMask |= (1 << (i & 31));
					isCurrentResource = true;
					
					failsCount = 0;
				}

				if ((stageMask & (1 << i)) == 0)
				{
					
					allComplited = false;
				}
			}
			
			if (allComplited) 
			{
				if (currentStage < 4) {
					if(currentStage == 1)
					{
						eventActivityState = EventActivityState.overrided;
						OverrideEventActivity ();
						needShowDialog = true;
					}
					currentStage++;
					stageMask = 0;
					GetResousesList ();

					
				} 
				else 
				{
					Complite ();
				}
					
				
				// Region 0's random activity is rerolled after each stage completion, and below
				// after each gain of a current-stage resource.
				var region = Region.Get (0);
				region.RerollRandomActivity ();
				
			} else if (isCurrentResource) {
				var region = Region.Get (0);
				region.RerollRandomActivity ();
			}
		}

		public override void ParceJSON (Dictionary<string, object> json)
		{
			base.ParceJSON (json);

			currentStage = json.GetInt ("stage", 0);
			stageMask = json.GetInt ("mask", 0);
			// Missing keys fall back to stage 0, an empty mask and state 1, which is disabled.
			eventActivityState = (EventActivityState)json.GetInt ("eventState", 1);
		}

		protected override void ToJSON (StringBuilder stream)
		{
			base.ToJSON (stream);

			stream.Append (",\"stage\":").Append (currentStage).
			Append (",\"mask\":").Append (stageMask).
			Append (",\"eventState\":").Append ((int)eventActivityState);
		}

		protected override void Remove ()
		{
			base.Remove ();

			Manager.onRandomActivityInitialyzing -= RandomActivityPrepare;
			Manager.onResourceCountChanged -= ResourceCountChanged;
			Manager.onLadderStepComplited -= LadderStepComlited;
			Manager.onRacePlayerPrepare -= RacePlayerPreparing;
			Manager.onMapRegionPrepareToShow -= RegionMapPrepareToShow;
			Manager.onEnvironmentStateChanged -= Manager_onEnvironmentStateChanged;
		}
	}
}
