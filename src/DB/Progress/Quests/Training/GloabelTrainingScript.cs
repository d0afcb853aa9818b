/*
 * Drives the first region's training: it hides map activity icons until unlocked, narrows roulette
 * prizes, swaps chest rewards for money, scales the opponent's power in early boss and ladder
 * races, and adds follow-up quests as ladder steps and bosses complete. All work happens in
 * handlers subscribed in Init and removed in Remove. Unlocked activities are ActivityType bit
 * flags in availableActivity, persisted with four booleans through ParceJSON and ToJSON. The quest
 * completes once both the boss and ladder chains of region 0 are finished, checked at Init and
 * after each completion event.
 */
using System.Collections.Generic;
using LanteTra.UI;
using LanteTra;
using DB.Events;
using DB.Activty;
using DB.GUI.CityMap;
using DB.GUI;
using LanteTra.Common;
using DB.GUI.Controllers;
using System.Text;
using DB.Race;
using DB.Physic.Car.Modificators;
using DB.Chest;
using DB.Cars;
using DB.Progress.Rewards;
using DB.PremiumShop.Actions;
using DB.GUI.Garage;

namespace DB.Progress.Quests.Training{
	public class GloabelTrainingScript : HiddenQuest {

		/// <summary>
		/// Flags let several unlocks share one int: ladder plus online is 1 | 16 = 17, which ToJSON
		/// stores under "act_block".
		/// </summary>
		[System.Flags]
		public enum ActivityType
		{
			nothing = 0,
			ladder = 1 << 0,
			random = 1 << 1,
			boss = 1 << 2,
			events = 1 << 3,
			online = 1 << 4,
		}

		private ActivityType availableActivity;
		/// <summary>
		/// When true the roulette keeps its normal prize list; it is not persisted, so Init
		/// recomputes it from region 0's bossId and BossComplited sets it after boss 1.
		/// </summary>
		private bool fullRouletteAvailable;

		public GloabelTrainingScript():
		base(QuestID.training_GlobalScript)
		{}

		public override void Init(){
			base.Init();
			Manager.onMapRegionPrepareToShow += RegionMapPrepareToShow;
			Manager.onCarUpgradeInstalled += CarUpgradeInstalled;
			Manager.onLadderStepComplited += LadderStepComplited;
			Manager.onBossComplited += BossComplited;
			Manager.onRaceBagin += RaceBegin;
			Manager.onRandomActivityInitialyzing += RandomRacePreparing;
			Manager.onRouletteInitializedList += RouletteProzeList;

			// Reading region 0 here lets a save already past the boss and ladder complete the
			// quest at once through CheckComplitedState.
			Region r = Region.Get(0);
			if(r.bossActivity.complited)bossComplited = true;
			if(r.ladderActivity.complited)ladderComplited = true;
			if(r.bossActivity.bossId > 1)
			{
				fullRouletteAvailable = true;	
			}
			
			CheckComplitedState();
		}

		private void RouletteProzeList(Roulette_SetCustomList evnt)
		{
			if(fullRouletteAvailable)return;

			// The list is rebuilt from scratch with three money calls and one call each for gold,
			// chips, skill points and a collection card.
			evnt.list.Clear();

			Money.AddToRouletteList(evnt.list);
			Money.AddToRouletteList(evnt.list);
			Money.AddToRouletteList(evnt.list);
			Gold.AddToRouletteList(evnt.list);
			ChipsReward.AddToRouletteList(evnt.list);
			SkillPoints.AddToRouletteList(evnt.list);
			CollectionItemCardReward.AddToRouletteList(evnt.list);
		}



		public bool IsRaceAvailable(ActivityType type)
		{
			// A type counts as available if any of its bits is set: with availableActivity =
			// ladder | random (3), boss (4) gives 3 & 4 = 0, so false.
			return (availableActivity & type) != ActivityType.nothing;
		}

		public void UnlockActivity(ActivityType type)
		{
			// An already unlocked type returns early so its icons don't fade in twice; the switch
			// matches only single flags, so a combined value records its bits but fades no icons.
			if((availableActivity & type) != ActivityType.nothing)return;
			availableActivity |= type;

			switch(type)
			{
				case ActivityType.ladder: UnlockByType<Activity_Ladder>(); break;
				case ActivityType.random: UnlockByType<Activity_Random>(); break;
				case ActivityType.events: UnlockByType<DB.Activty.Events.EventActivity>(); break;
				case ActivityType.boss: UnlockByType<Activity_Boss>(); break;
				case ActivityType.online: UnlockByType<Activity_Online>(); break;
			}
		}

		private List<ActivitiIcon> iconsList;

		private void UnlockByType<T>() where T : Activity
		{
			// iconsList is null until the map has been prepared once; the bit is still recorded,
			// so the next map preparation leaves the icon visible.
			if(iconsList == null)return;

			foreach(ActivitiIcon icon in iconsList)
			{
				// Icons removed with an earlier map view are skipped.
				if(icon.removed)continue;

				if(icon.activity is T)
				{
					icon.FadeIn(0.3f);
				}
			}
		}

        private void RegionMapPrepareToShow(MapView_RegionPrepareToShow evnt)
		{
			List<ActivitiIcon> icons = MapView.current.currentIconList;

			// Each icon whose activity bit is unset is hidden, and icons of any other activity
			// type are always hidden.
			for(int i = 0, imax = icons.Count; i < imax; i++)
			{
				ActivitiIcon icon = icons[i];

				if(icon.activity is Activity_Ladder)
				{
					if((availableActivity & ActivityType.ladder) == ActivityType.nothing)icon.Hide();
				}
				else if(icon.activity is Activity_Random)
				{
					if((availableActivity & ActivityType.random) == ActivityType.nothing)icon.Hide();
				}
				else if(icon.activity is DB.Activty.Events.EventActivity)
				{
					if((availableActivity & ActivityType.events) == ActivityType.nothing)icon.Hide();
				}
				else if(icon.activity is Activity_Boss)
				{
					if((availableActivity & ActivityType.boss) == ActivityType.nothing)icon.Hide();
				}
				else if(icon.activity is Activity_Online)
				{
					if((availableActivity & ActivityType.online) == ActivityType.nothing)icon.Hide();
				}
				else
				{
					icon.Hide();
				}
			}

			// Kept so UnlockActivity can fade in icons of this map view.
			iconsList = icons;
		}

		private void CarUpgradeInstalled(Cars_UpgradeInstalled evnt)
		{
			// Upgrade id 2 shows a tuning dialog; id 4 adds the first boss quest once, guarded by
			// bossInited, which is persisted as "bi".
			switch(evnt.upgrade.id)
			{
				case 2: ShowTuningDialog_1(); break;
				case 4: 
					if(!bossInited)
					{
						bossInited = true;
						Quest.AddQuest(QuestID.training_FirstBoss);
					}
				break;
			}
		}

		private void ShowTuningDialog_1()
		{
			float time = UnityEngine.Time.realtimeSinceStartup;

			DialogWindow dialog = null;
			dialog = new DialogWindow("training/training.baseScript.carUpgrade", delegate(){
				// The delay counts 1.5 s from the request: if loading took 0.4 s, a 1.1 s Timer
				// starts the dialog; if it took longer than 1.5 s, it starts at once.
				float timeToStart = 1.5f - (UnityEngine.Time.realtimeSinceStartup - time);

				dialog.BindEvents((int code) => {

				});

				if(timeToStart <= 0)
				{
					dialog.Start();
				}
				else
				{
					new Timer(timeToStart, dialog.Start, "GloabelTrainingScript.ShowTuningDialog_1");
				}
			});
		}
		
		private bool bossInited;
		private bool randomChestAvailable;

		private void RandomRacePreparing(Region_RandomActivityInitialyzing evnt)
		{
			// Until randomChestAvailable is set at ladder step 5, chest rewards in the random
			// activity's array are replaced in place by Money(550).
			if(!randomChestAvailable)
			{
				ProgressReward[] rewards = evnt.activity.rewards;

				for(int i = 0; i < rewards.Length; i++)
				{
					ProgressReward reward = rewards[i];

					if(reward is ChestRandomReward)
					{
						rewards[i] = new Money(550);
					}
				}
			}
		}

        private void RaceBegin(Race_Begin evnt)
		{
			DB.Race.Race race = evnt.race;

			// The opponent in members[1] gets a power factor per stage: below 1 if the selected
			// car has that stage's upgrade, above 1 otherwise. For example, boss progress 2 with
			// upgrade 8 installed gives 0.98, without it 1.04; boss stages other than 2 and 3 are
			// untouched.
			if(race.activity is Activity_Boss)
			{
				Activity_Boss actv = race.activity as Activity_Boss;

				switch(actv.progress_current)
				{
					case 2:
						if(Car.selected.GetUpgradeState(8))
						{
							race.members[1].physic.AddModificator(new PowerMultyplicator(0.98f));
						}
						else
						{
							race.members[1].physic.AddModificator(new PowerMultyplicator(1.04f));
						}
					break;
					case 3:
						if(Car.selected.GetUpgradeState(11))
						{
							race.members[1].physic.AddModificator(new PowerMultyplicator(0.935f));
						}
						else
						{
							race.members[1].physic.AddModificator(new PowerMultyplicator(1.01f));
						}
					break;
				}
			}
			else if(race.activity is Activity_Ladder)
			{
				Activity_Ladder actv = race.activity as Activity_Ladder;

				// Ladder steps 2 to 8 each test one upgrade; any other step adds no modificator.
				switch(actv.currentStep)
				{
					case 2:
						if(Car.selected.GetUpgradeState(1))
						{
							race.members[1].physic.AddModificator(new PowerMultyplicator(0.91f));
						}
						else
						{
							race.members[1].physic.AddModificator(new PowerMultyplicator(1.1f));
						}
					break;
					case 3:
						if(Car.selected.GetUpgradeState(2))
						{
							race.members[1].physic.AddModificator(new PowerMultyplicator(0.97f));
						}
						else
						{
							race.members[1].physic.AddModificator(new PowerMultyplicator(1.06f));
						}
					break;
					case 4:
						if(Car.selected.GetUpgradeState(3))
						{
							race.members[1].physic.AddModificator(new PowerMultyplicator(0.98f));
						}
						else
						{
							race.members[1].physic.AddModificator(new PowerMultyplicator(1.05f));
						}
					break;
					case 5:
						if(Car.selected.GetUpgradeState(4))
						{
							race.members[1].physic.AddModificator(new PowerMultyplicator(0.98f));
						}
						else
						{
							race.members[1].physic.AddModificator(new PowerMultyplicator(1.05f));
						}
					break;
					case 6:
						if(Car.selected.GetUpgradeState(7))
						{
							race.members[1].physic.AddModificator(new PowerMultyplicator(0.97f));
						}
						else
						{
							race.members[1].physic.AddModificator(new PowerMultyplicator(1.05f));
						}
					break;
					case 7:
						if(Car.selected.GetUpgradeState(9))
						{
							race.members[1].physic.AddModificator(new PowerMultyplicator(0.98f));
						}
						else
						{
							race.members[1].physic.AddModificator(new PowerMultyplicator(1.05f));
						}
					break;
					case 8:
						if(Car.selected.GetUpgradeState(10))
						{
							race.members[1].physic.AddModificator(new PowerMultyplicator(0.98f));
						}
						else
						{
							race.members[1].physic.AddModificator(new PowerMultyplicator(1.05f));
						}
					break;
				}
			}
			else if(race.activity is Activity_Random)
			{
			}
		}

        private void LadderStepComplited(Region_LadderStep_Complited evnt)
        {
			switch(evnt.complited.currentStep)
			{
				case 2:
					GameProgress.SetFlag(ProgressFlag.rouletteAvailable);
				break;
				case 3:
					GameProgress.SetFlag(ProgressFlag.partition_available_online);
					UnlockActivity(ActivityType.online);
				break;
				case 5:
					randomChestAvailable = true;
					Quest.AddQuest(QuestID.training_FirstEvent);
					Quest.AddQuest(QuestID.region_1_WinExpert_1);
					// The booster pack action is created only when none exists, so it is never
					// added twice.
					if(ShopAction.GetExisted(ShopActionID.pack_boosters) == null)
					{
						ShopAction action = ShopAction.Create(ShopActionID.pack_boosters);
						ShopAction.AddAction(action);
					}
				break;
				case 7:
					Quest.AddQuest(QuestID.region_1_BestStarting_1);
				break;
			}

			// A completed next step marks the ladder chain finished and may complete the quest.
			if(evnt.next.complited)
			{
				ladderComplited = true;
				CheckComplitedState();
			}
        }

        private void BossComplited(Region_Boss_Complited evnt)
        {
			switch(evnt.complitedBoss.progress_current)
			{
				// Boss 1 adds the chest training quest and restores the full roulette; boss 2 adds
				// the last boss quest.
				case 1:
					Quest.AddQuest(QuestID.training_FirstRandomChest);
					fullRouletteAvailable = true;
				break;
				case 2:
					Quest.AddQuest(QuestID.training_LastBoss);
				break;
				case 3:
				break;
			}


			if(evnt.nextBoss.complited)
			{
				bossComplited = true;
				CheckComplitedState();
			}
        }

		private bool bossComplited;
		private bool ladderComplited;

		private void CheckComplitedState()
		{
			// Both chains must be finished; either flag alone does nothing.
			if(bossComplited && ladderComplited){
				Complite();
			}
		}

		public override void ParceJSON(Dictionary<string, object> json) {
			base.ParceJSON(json);

			// The stored int is cast straight back to the flag set written by ToJSON.
			availableActivity = (ActivityType)(json.GetInt("act_block"));
			bossInited = json.GetInt("bi") != 0;
			randomChestAvailable = json.GetInt("rca") != 0;
			bossComplited = json.GetInt("boss") != 0;
			ladderComplited = json.GetInt("ladder") != 0;
			
		}

		protected override void ToJSON(StringBuilder stream) {
			base.ToJSON(stream);
			// Keys and the 1 or 0 encoding must match ParceJSON.
			stream.Append(",\"act_block\":").Append((int)availableActivity);
			stream.Append(",\"bi\":").Append(bossInited ? 1 : 0);
			stream.Append(",\"rca\":").Append(randomChestAvailable ? 1 : 0);
			stream.Append(",\"boss\":").Append(bossComplited ? 1 : 0);
			stream.Append(",\"ladder\":").Append(ladderComplited ? 1 : 0);
		}

		public override void Complite()
		{
			base.Complite();
		}

		protected override void Remove()
		{
			base.Remove();
			Manager.onMapRegionPrepareToShow -= RegionMapPrepareToShow;
			Manager.onCarUpgradeInstalled -= CarUpgradeInstalled;
			Manager.onLadderStepComplited -= LadderStepComplited;
			Manager.onBossComplited -= BossComplited;
			Manager.onRaceBagin -= RaceBegin;
			Manager.onRandomActivityInitialyzing -= RandomRacePreparing;
			Manager.onRouletteInitializedList -= RouletteProzeList;
		}
	}
}
