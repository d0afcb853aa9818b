/*
 * Defines the region-4 quest chain. Each quest's constructor sets a localization key, its step
 * objects and its reward bundle. Starting a quest sends the player to the city map, and Finish
 * calls the base completion before queueing any follow-up quests through Quest.AddQuest. The chain
 * runs 428, 429, 431, 435 and then 436, which queues both 437 and 439; 437 then leads to 438, and
 * 438 to 440. Quests 432, 433, 434 and 439 queue nothing when they finish. Every quest here is of
 * the important type and uses the race icon.
 */
using System;
using DB.Progress.Rewards;
using DB.Progress.Requirements;
using DB.Progress.Quests.Steps.Resources;
using DB.Progress.Quests.Steps.Race;
using DB.Progress.Quests.Steps.Economic;

namespace DB.Progress.Quests.Region_4
{
	public class Quest_428 : VisibleQuest 
	{
		public Quest_428()
			: base(QuestID.region_4_quest_428, QuestType.important)
		{
			SetName("quest.name.region_4.quest_428");

			// A single titanium farming step. Its last argument, 3 * 60 = 180, is shared by seven
			// of the twelve quests; 438, 439 and 440 pass 2 * 60 + 30 = 150, and 432 and 433 pass
			// 200.
			SetSteps(new FarmResource(this, ResourceID.titanium, 7, 3 * 60));
			
			// The reward returns three units of the farmed titanium on top of money and one
			// titaniumGrid.
			SetReward(	
				new Money(8100),
				new Resources(ResourceID.titanium, 3),
				new Resources(ResourceID.titaniumGrid, 1));
		}		

		public override string iconName { get { return "race"; } }

		/// <summary>
		/// Beginning execution only navigates to the city map; no step state is touched here.
		/// </summary>
		public override void BeginExecution() 
		{
			GoToCitymap();
		}
			
		public override void Finish()
		{
			// The base completion runs first, and only then is 429, the next link of the chain,
			// queued.
			base.Finish();
			Quest.AddQuest(QuestID.region_4_quest_429);
		}
	}

	/*#################################################################################################*/
	public class Quest_429 : VisibleQuest 
	{
		public Quest_429()
			: base(QuestID.region_4_quest_429, QuestType.important)
		{
			SetName("quest.name.region_4.quest_429");

			// A single GoodShifting step with a count-like argument of 30.
			SetSteps(new GoodShifting(this, 30, 3 * 60));
			
			SetReward(	
				new Money(7100),
				new Resources(ResourceID.carbone, 1),
				new Resources(ResourceID.rubber, 2));
		}		

		public override string iconName { get { return "race"; } }

		public override void BeginExecution() 
		{
			GoToCitymap();
		}
			
		public override void Finish()
		{
			base.Finish();
			// Quest 431 follows, so the chain skips the ID 430.
			Quest.AddQuest(QuestID.region_4_quest_431);
		}
	}		
	
	/*#################################################################################################*/
	public class Quest_431 : VisibleQuest 
	{
		public Quest_431()
			: base(QuestID.region_4_quest_431, QuestType.important)
		{
			SetName("quest.name.region_4.quest_431");

			SetSteps(new WinRollon(this, 20, 3 * 60));
			
			SetReward(	
				new Money(8300),
				new Resources(ResourceID.wire, 1),
				new Resources(ResourceID.chip, 1));
		}		

		public override string iconName { get { return "race"; } }

		public override void BeginExecution() 
		{
			GoToCitymap();
		}
			
		public override void Finish()
		{
			base.Finish();
			// From 431 the chain jumps to 435, leaving 432 to 434 unqueued by any quest here.
			Quest.AddQuest(QuestID.region_4_quest_435);
		}
	}
	
	/*#################################################################################################*/
	public class Quest_432 : VisibleQuest 
	{
		public Quest_432()
			: base(QuestID.region_4_quest_432, QuestType.important)
		{
			SetName("quest.name.region_4.quest_432");

			// UsingFuel takes 200 as its last argument, unlike the 180 of the neighbouring quests.
			SetSteps(new UsingFuel(this, 50, 200));
			
			SetReward(	
				new Money(10300),
				new Resources(ResourceID.processor, 1));
		}		

		public override string iconName { get { return "race"; } }

		public override void BeginExecution() 
		{
			GoToCitymap();
		}
			
		/// <summary>
		/// Finish only delegates to the base, so completing 432 adds no further quest.
		/// </summary>
		public override void Finish()
		{
			base.Finish();
		}
	}	
	
	/*#################################################################################################*/
	public class Quest_433 : VisibleQuest 
	{
		public Quest_433()
			: base(QuestID.region_4_quest_433, QuestType.important)
		{
			SetName("quest.name.region_4.quest_433");

			// SpendBoosters shares the 200 last argument with UsingFuel in 432.
			SetSteps(new SpendBoosters(this, 30, 200));
			
			SetReward(	
				new Money(9800),
				new ChipsReward(2));
		}		

		public override string iconName { get { return "race"; } }

		public override void BeginExecution() 
		{
			GoToCitymap();
		}
			
		public override void Finish()
		{
			base.Finish();
		}
	}

	/*#################################################################################################*/
	public class Quest_434 : VisibleQuest 
	{
		public Quest_434()
			: base(QuestID.region_4_quest_434, QuestType.important)
		{
			SetName("quest.name.region_4.quest_434");
			
			// The drag step takes two float values, 13 and 12.5, and is limited to quarter-length
			// races through RaceLengthFilter.quarter.
			SetSteps(new DragWinTime(this, 13f, 12.5f, QuestStep.RaceLengthFilter.quarter, 3 * 60));

			// This reward alone in the file includes a SkillPoints entry, keyed by an
			// AdditionSkillpointsSource value, besides money and plastic.
			SetReward(	
				new SkillPoints(AdditionSkillpointsSource.region_4_quest_418, 1),
				new Money(13600),
				new Resources(ResourceID.plastic, 2));
		}		

		public override string iconName { get { return "race"; } }

		public override void BeginExecution() 
		{
			GoToCitymap();
		}
			
		public override void Finish()
		{
			base.Finish();
		}
	}		

	/*#################################################################################################*/
	public class Quest_435 : VisibleQuest 
	{
		public Quest_435()
			: base(QuestID.region_4_quest_435, QuestType.important)
		{
			SetName("quest.name.region_4.quest_435");

			// ExpertRection is built with a float of 0.05 and an integer of 6 before the shared
			// 180.
			SetSteps(new ExpertRection(this, 0.05f, 6, 3 * 60));
			
			SetReward(	
				new Money(6900),
				new Fuel(5));
		}		

		public override string iconName { get { return "race"; } }

		public override void BeginExecution() 
		{
			GoToCitymap();
		}
			
		public override void Finish()
		{
			base.Finish();
			Quest.AddQuest(QuestID.region_4_quest_436);
		}
	}
	
	/*#################################################################################################*/
	public class Quest_436 : VisibleQuest 
	{
		public Quest_436()
			: base(QuestID.region_4_quest_436, QuestType.important)
		{
			SetName("quest.name.region_4.quest_436");

			// The tire-heating step here uses 0.75 and 10; quest 440 reuses the same step type
			// with the higher values 0.99 and 30.
			SetSteps(new TireHeating(this, 0.75f, 10, 3 * 60));
			
			SetReward(	
				new Money(7400),
				new DB.Progress.Rewards.Chest(DB.Chest.ChestType.medium, 1));
		}		

		public override string iconName { get { return "race"; } }

		public override void BeginExecution() 
		{
			GoToCitymap();
		}
			
		public override void Finish()
		{
			// Finishing 436 branches the chain: 437 and then 439 are both queued here.
			base.Finish();
			Quest.AddQuest(QuestID.region_4_quest_437);
			Quest.AddQuest(QuestID.region_4_quest_439);
		}
	}

	/*#################################################################################################*/
	public class Quest_437 : VisibleQuest 
	{
		public Quest_437()
			: base(QuestID.region_4_quest_437, QuestType.important)
		{
			SetName("quest.name.region_4.quest_437");

			// BestShifting is restricted to tournament races here; quest 440 passes
			// RaceTypeFilter.any with 300 instead of 50.
			SetSteps(new BestShifting(this, 50, QuestStep.RaceTypeFilter.tournament, false, 3 * 60));
			
			SetReward(	
				new Money(9300),
				new Resources(ResourceID.wire, 2),
				new Resources(ResourceID.chip, 1));
		}		

		public override string iconName { get { return "race"; } }

		public override void BeginExecution() 
		{
			GoToCitymap();
		}
			
		public override void Finish()
		{
			base.Finish();
			Quest.AddQuest(QuestID.region_4_quest_438);
		}
	}

	/*#################################################################################################*/
	public class Quest_438 : VisibleQuest 
	{
		public Quest_438()
			: base(QuestID.region_4_quest_438, QuestType.important)
		{
			SetName("quest.name.region_4.quest_438");

			// The opening step for three chests, with the shorter 150 argument.
			SetSteps(new OpenChest(this, 3, 2 * 60 + 30));
			
			SetReward(	
				new Money(8100),
				new Resources(ResourceID.solenoid, 2));
		}		

		public override string iconName { get { return "race"; } }

		public override void BeginExecution() 
		{
			GoToCitymap();
		}
			
		public override void Finish()
		{
			base.Finish();
			Quest.AddQuest(QuestID.region_4_quest_440);
		}
	}	
	
	/*#################################################################################################*/
	public class Quest_439 : VisibleQuest 
	{
		public Quest_439()
			: base(QuestID.region_4_quest_439, QuestType.important)
		{
			SetName("quest.name.region_4.quest_439");

			// FarmSilver is built with 100000, the largest value any step in the file receives.
			SetSteps(new FarmSilver(this, 100000, 2 * 60 + 30));
			
			SetReward(	
				new Money(13500),
				new Fuel(5),
				new DB.Progress.Rewards.Boosters(DB.Boosters.BoosterId.car_preheat_T3, 2));
		}		

		public override string iconName { get { return "race"; } }

		public override void BeginExecution() 
		{
			GoToCitymap();
		}
			
		public override void Finish()
		{
			base.Finish();
		}
	}

	/*#################################################################################################*/
	public class Quest_440 : VisibleQuest 
	{
		public Quest_440()
			: base(QuestID.region_4_quest_440, QuestType.important)
		{
			SetName("quest.name.region_4.quest_440");
			
			// The only quest in the file with several steps: a win step, a tire-heating step and a
			// shifting step over any race type, each given 2 * 60 + 30 = 150.
			SetSteps(
					new WinRandom(this, 100, 2 * 60 + 30), 
					new TireHeating(this, 0.99f, 30, 2 * 60 + 30), 
					new BestShifting(this, 300, QuestStep.RaceTypeFilter.any, false, 2 * 60 + 30));

			SetReward(	
				new Money(11000),
				new Resources(ResourceID.monocoque, 1));
		}		

		public override string iconName { get { return "race"; } }

		public override void BeginExecution() 
		{
			GoToCitymap();
		}
			
		public override void Finish()
		{
			base.Finish();
			Quest.AddQuest(QuestID.region_4_quest_440);
		}
	}	
}		
