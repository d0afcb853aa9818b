/*
 * Defines fourteen region 3 quests, Quest_302 to Quest_315. Each constructor sets a localisation
 * name key, a step array and a reward array, and each BeginExecution opens the city map. Finish
 * drives the chain: 302 adds 303 and 304, 304 adds 305 and 306, 305 adds 307 and 308, 308 adds
 * 309, 309 adds 310 and 311, 311 adds 312 and 313, 313 adds 314, 314 adds 315, and 315 adds 316.
 * Quests 303, 306, 307, 310 and 312 add nothing and end their branches. In every class, the
 * Complite, Init and Remove overrides only forward to the base.
 */
using System;
using System.Collections.Generic;
using DB.Progress.Quests.Steps.Race;
using DB.Progress.Rewards;
// using DB.GUI.Menu.Region; (no such namespace in this version: a DB.GUI.Menu namespace would hide LanteTra.UI.Menu)

namespace DB.Progress.Quests.Region_3
{
    public class Quest_302:VisibleQuest
    {
        public override string iconName { get { return "race"; } }

        public Quest_302():base(QuestID.region_3_quest_302,QuestType.important)
        {
            SetName("quest.name.region_3.quest_302");

            // One DragBestStartingAndHeating step. This is the only quest in this group whose
            // reward includes Fuel, here ten units alongside money, plastic and metal.
            SetSteps(new QuestStep[] { new DragBestStartingAndHeating(this,5, 150) });
            
            SetReward(new ProgressReward[]
               {
                    new Money(8500),
                    new Resources(ResourceID.plastic,1),
                    new Resources(ResourceID.metall,3),
                    new Fuel(10)
               });
        }

        public override void BeginExecution()
        {
            GoToCitymap();
        }
        public override void Complite()
        {
		    base.Complite();
		}
		/// <summary>
		/// base.Finish runs first. Then 303 and 304 are added, opening two branches that both stay
		/// open at once.
		/// </summary>
		public override void Finish()
		{
			base.Finish();
            AddQuest(QuestID.region_3_quest_303);
            AddQuest(QuestID.region_3_quest_304);
		}

        public override void Init()
        {
            base.Init();
        }

        protected override void Remove()
        {
            base.Remove();
        }
    }

    public class Quest_303 : VisibleQuest
    {
        public override string iconName { get { return "race"; } }

        public Quest_303() : base(QuestID.region_3_quest_303, QuestType.important)
        {
            SetName("quest.name.region_3.quest_303");

            // Two steps in order: WinRandom, then BestShifting limited to drag_expert races. The
            // reward has the highest money in this group. It also grants a skill point whose
            // source is AdditionSkillpointsSource.region_3_quest_303, matching this quest's id.
            SetSteps(new QuestStep[] { new WinRandom(this,50,90), new BestShifting(this, 100, QuestStep.RaceTypeFilter.drag_expert, false, 90) });

            SetReward(new ProgressReward[]
               {
                    new Money(16000),
                    new SkillPoints(AdditionSkillpointsSource.region_3_quest_303,1),
                    new Resources(ResourceID.metall,5),
                    new Resources(ResourceID.aluminium,4),
                    new Resources(ResourceID.chip,2)
               });
        }

        public override void BeginExecution()
        {
            GoToCitymap();
        }
        public override void Complite()
        {
            base.Complite();
        }
        /// <summary>
        /// Finish adds no follow-up, so the branch from 302 through 303 stops here.
        /// </summary>
        public override void Finish()
        {
            base.Finish();
        }

        public override void Init()
        {
            base.Init();
        }

        protected override void Remove()
        {
            base.Remove();
        }
    }

    public class Quest_304:VisibleQuest
    {
        public override string iconName { get { return "race"; } }

        public Quest_304() : base(QuestID.region_3_quest_304, QuestType.important)
        {
            SetName("quest.name.region_3.quest_304");

            // One WinWithoutNitro step limited to drag_expert races. It is the same step type as
            // region 2 Handicap, which used the any filter. The reward is money only.
            SetSteps(new QuestStep[] { new WinWithoutNitro(this,8,QuestStep.RaceTypeFilter.drag_expert,90) });

            SetReward(new ProgressReward[]
               {
                    new Money(9600)
               });
        }

        public override void BeginExecution()
        {
            GoToCitymap();
        }
        public override void Complite()
        {
            base.Complite();
        }
        /// <summary>
        /// Adds 305 and 306 after the base finish, so the chain splits again.
        /// </summary>
        public override void Finish()
        {
            base.Finish();
            AddQuest(QuestID.region_3_quest_305);
            AddQuest(QuestID.region_3_quest_306);
        }

        public override void Init()
        {
            base.Init();
        }

        protected override void Remove()
        {
            base.Remove();
        }
    }

    public class Quest_305 : VisibleQuest
    {
        public override string iconName { get { return "race"; } }

        public Quest_305() : base(QuestID.region_3_quest_305, QuestType.important)
        {
            SetName("quest.name.region_3.quest_305");

            // One ExpertRection step, the same step type as region 2 Reaction but with its own
            // arguments. The reward is money, plastic and carbone.
            SetSteps(new QuestStep[] { new ExpertRection(this,0.15f,8,175) });

            SetReward(new ProgressReward[]
               {
                    new Money(8500),
                    new Resources(ResourceID.plastic,2),
                    new Resources(ResourceID.carbone,1)
               });
        }

        public override void BeginExecution()
        {
            GoToCitymap();
        }
        public override void Complite()
        {
            base.Complite();
        }
        /// <summary>
        /// Adds 307 and 308. Of those, only 308 continues the chain.
        /// </summary>
        public override void Finish()
        {
            base.Finish();
            AddQuest(QuestID.region_3_quest_307);
            AddQuest(QuestID.region_3_quest_308);
        }

        public override void Init()
        {
            base.Init();
        }

        protected override void Remove()
        {
            base.Remove();
        }
    }

    public class Quest_306 : VisibleQuest
    {
        public override string iconName { get { return "race"; } }

        public Quest_306() : base(QuestID.region_3_quest_306, QuestType.important)
        {
            SetName("quest.name.region_3.quest_306");

            // The steps come from the Economic and Resources step namespaces. This file does not
            // import them, so both are written with their namespace prefix. FarmResource is bound
            // to metall here.
            SetSteps(new QuestStep[] { new Steps.Economic.SilverInRandom(this,10000,95),new Steps.Resources.FarmResource(this,ResourceID.metall,10,85) });

            SetReward(new ProgressReward[]
               {
                    new Money(8000),
                    new Resources(ResourceID.solenoid,1),
                    new Resources(ResourceID.nozzle,1)
               });
        }

        public override void BeginExecution()
        {
            GoToCitymap();
        }
        public override void Complite()
        {
            base.Complite();
        }
        /// <summary>
        /// Finish adds no follow-up, so the branch from 304 through 306 ends.
        /// </summary>
        public override void Finish()
        {
            base.Finish();
        }

        public override void Init()
        {
            base.Init();
        }

        protected override void Remove()
        {
            base.Remove();
        }
    }

    public class Quest_307:VisibleQuest
    {
        public override string iconName { get { return "race"; } }

        public Quest_307() : base(QuestID.region_3_quest_307, QuestType.important)
        {
            SetName("quest.name.region_3.quest_307");

            // One BestShifting step for any race type with its boolean argument false. That is the
            // same setting as region 2 Perfectionist, with different numbers.
            SetSteps(new QuestStep[] { new BestShifting(this,50,QuestStep.RaceTypeFilter.any,false,160) });

            SetReward(new ProgressReward[]
               {
                    new Money(7500),
                    new Resources(ResourceID.carbone,1),
                    new Resources(ResourceID.silentblock,1),
                    new Resources(ResourceID.spring,2)
               });
        }

        public override void BeginExecution()
        {
            GoToCitymap();
        }
        public override void Complite()
        {
            base.Complite();
        }
        /// <summary>
        /// Finish adds no follow-up, so 307 ends its branch.
        /// </summary>
        public override void Finish()
        {
            base.Finish();
        }

        public override void Init()
        {
            base.Init();
        }

        protected override void Remove()
        {
            base.Remove();
        }
    }

    public class Quest_308 : VisibleQuest
    {
        public override string iconName { get { return "race"; } }

        public Quest_308() : base(QuestID.region_3_quest_308, QuestType.important)
        {
            SetName("quest.name.region_3.quest_308");

            // One DragWinTime step limited to quarter-length races. Quest_314 uses the same step
            // type with the half filter and different time arguments.
            SetSteps(new QuestStep[] { new DragWinTime(this,12.5f,11.2f,QuestStep.RaceLengthFilter.quarter,200) });

            SetReward(new ProgressReward[]
               {
                    new Money(8200),
                    new Gold(10),
                    new Resources(ResourceID.airDampher,1),
                    new Resources(ResourceID.chip,1)
               });
        }

        public override void BeginExecution()
        {
            GoToCitymap();
        }
        public override void Complite()
        {
            base.Complite();
        }
        /// <summary>
        /// Only 309 follows, so the chain continues as a single line.
        /// </summary>
        public override void Finish()
        {
            base.Finish();
            AddQuest(QuestID.region_3_quest_309);
        }

        public override void Init()
        {
            base.Init();
        }

        protected override void Remove()
        {
            base.Remove();
        }
    }

    public class Quest_309 : VisibleQuest
    {
        public override string iconName { get { return "race"; } }

        public Quest_309() : base(QuestID.region_3_quest_309, QuestType.important)
        {
            SetName("quest.name.region_3.quest_309");

            // One OnlyGoodShift step limited to drag_expert races. The reward is only boosters:
            // sport fuel and economy cards, with no money or resources.
            SetSteps(new QuestStep[] { new OnlyGoodShift(this,8, QuestStep.RaceTypeFilter.drag_expert,160) });

            SetReward(new ProgressReward[]
               {
                    new Rewards.Boosters(Boosters.BoosterId.car_sport_fuel_T2,4),
                    new Rewards.Boosters(Boosters.BoosterId.economy_card_T2,3)
               });
        }

        public override void BeginExecution()
        {
            GoToCitymap();
        }
        public override void Complite()
        {
            base.Complite();
        }
        /// <summary>
        /// Adds 310 and 311. Only 311 leads further.
        /// </summary>
        public override void Finish()
        {
            base.Finish();
            AddQuest(QuestID.region_3_quest_310);
            AddQuest(QuestID.region_3_quest_311);
        }

        public override void Init()
        {
            base.Init();
        }

        protected override void Remove()
        {
            base.Remove();
        }
    }

    public class Quest_310 : VisibleQuest
    {
        public override string iconName { get { return "race"; } }

        public Quest_310() : base(QuestID.region_3_quest_310, QuestType.important)
        {
            SetName("quest.name.region_3.quest_310");

            // One economic OpenChest step, written with its namespace prefix because this file
            // does not import it. Unlike the region 2 chest quests, BeginExecution still just
            // opens the city map and does not open the chest toolkit.
            SetSteps(new QuestStep[] { new Steps.Economic.OpenChest(this,5,180) });

            SetReward(new ProgressReward[]
               {
                    new Money(14000),
                    new Resources(ResourceID.rubber,1),
                    new Resources(ResourceID.metall,3),
                    new Resources(ResourceID.aluminium,2)
               });
        }

        public override void BeginExecution()
        {
            GoToCitymap();
        }
        public override void Complite()
        {
            base.Complite();
        }
        /// <summary>
        /// Finish adds no follow-up, so 310 ends its branch.
        /// </summary>
        public override void Finish()
        {
            base.Finish();
        }

        public override void Init()
        {
            base.Init();
        }

        protected override void Remove()
        {
            base.Remove();
        }
    }

    public class Quest_311 : VisibleQuest
    {
        public override string iconName { get { return "race"; } }

        public Quest_311() : base(QuestID.region_3_quest_311, QuestType.important)
        {
            SetName("quest.name.region_3.quest_311");

            // One RollonReaction step. The reward is money, a bearing and two springs.
            SetSteps(new QuestStep[] { new RollonReaction(this,0.65f,7,180) });

            SetReward(new ProgressReward[]
               {
                    new Money(11000),
                    new Resources(ResourceID.bearing,1),
                    new Resources(ResourceID.spring,2)
               });
        }

        public override void BeginExecution()
        {
            GoToCitymap();
        }
        public override void Complite()
        {
            base.Complite();
        }
        /// <summary>
        /// Adds 312 and 313. Only 313 continues the chain.
        /// </summary>
        public override void Finish()
        {
            base.Finish();
            AddQuest(QuestID.region_3_quest_312);
            AddQuest(QuestID.region_3_quest_313);
        }

        public override void Init()
        {
            base.Init();
        }

        protected override void Remove()
        {
            base.Remove();
        }
    }

    public class Quest_312 : VisibleQuest
    {
        public override string iconName { get { return "race"; } }

        public Quest_312() : base(QuestID.region_3_quest_312, QuestType.important)
        {
            SetName("quest.name.region_3.quest_312");

            // One BestShifting step for any race type with its boolean argument true, the same
            // setting as region 2 Supershifter.
            SetSteps(new QuestStep[] { new BestShifting(this,12,QuestStep.RaceTypeFilter.any,true,180) });

            SetReward(new ProgressReward[]
               {
                    new Money(9000),
                    new Resources(ResourceID.plastic,1),
                    new Resources(ResourceID.wire,1)
               });
        }

        public override void BeginExecution()
        {
            GoToCitymap();
        }
        public override void Complite()
        {
            base.Complite();
        }
        /// <summary>
        /// Finish adds no follow-up, so 312 ends its branch.
        /// </summary>
        public override void Finish()
        {
            base.Finish();
        }

        public override void Init()
        {
            base.Init();
        }

        protected override void Remove()
        {
            base.Remove();
        }
    }

    public class Quest_313 : VisibleQuest
    {
        public override string iconName { get { return "race"; } }

        public Quest_313() : base(QuestID.region_3_quest_313, QuestType.important)
        {
            SetName("quest.name.region_3.quest_313");

            // Two steps in order: GoodShifting, then DragGoodStarting.
            SetSteps(new QuestStep[] { new GoodShifting(this,60,110),new DragGoodStarting(this,20,110) });

            SetReward(new ProgressReward[]
               {
                    new Money(7500),
                    new Resources(ResourceID.bolt,2),
                    new Resources(ResourceID.clamp,1)
               });
        }

        public override void BeginExecution()
        {
            GoToCitymap();
        }
        public override void Complite()
        {
            base.Complite();
        }
        /// <summary>
        /// Only 314 follows.
        /// </summary>
        public override void Finish()
        {
            base.Finish();
            AddQuest(QuestID.region_3_quest_314);
        }

        public override void Init()
        {
            base.Init();
        }

        protected override void Remove()
        {
            base.Remove();
        }
    }

    public class Quest_314 : VisibleQuest
    {
        public override string iconName { get { return "race"; } }

        public Quest_314() : base(QuestID.region_3_quest_314, QuestType.important)
        {
            SetName("quest.name.region_3.quest_314");

            // One DragWinTime step limited to half-length races. The reward is money plus three
            // kinds of boosters.
            SetSteps(new QuestStep[] { new DragWinTime(this,18f,17f,QuestStep.RaceLengthFilter.half,210) });

            SetReward(new ProgressReward[]
               {
                    new Money(9800),
                    new Rewards.Boosters(Boosters.BoosterId.car_nitro_capacity_T2,3),
                    new Rewards.Boosters(Boosters.BoosterId.economy_card_T2,1),
                    new Rewards.Boosters(Boosters.BoosterId.economy_reward_processing_T2,3)
               });
        }

        public override void BeginExecution()
        {
            GoToCitymap();
        }
        public override void Complite()
        {
            base.Complite();
        }
        /// <summary>
        /// Only 315 follows.
        /// </summary>
        public override void Finish()
        {
            base.Finish();
            AddQuest(QuestID.region_3_quest_315);
        }

        public override void Init()
        {
            base.Init();
        }

        protected override void Remove()
        {
            base.Remove();
        }
    }

    public class Quest_315 : VisibleQuest
    {
        public override string iconName { get { return "race"; } }

        public Quest_315() : base(QuestID.region_3_quest_315, QuestType.important)
        {
            SetName("quest.name.region_3.quest_315");

            // One WinRandomAtRow step, the same step type as region 2 WinAtRow with different
            // arguments.
            SetSteps(new QuestStep[] { new WinRandomAtRow(this, 7, 220) });

            SetReward(new ProgressReward[]
               {
                    new Money(7300),
                    new Resources(ResourceID.carbone,1),
                    new Resources(ResourceID.spring,1)
               });
        }

        public override void BeginExecution()
        {
            GoToCitymap();
        }
        public override void Complite()
        {
            base.Complite();
        }
        /// <summary>
        /// Adds quest 316 once the base finish logic has run.
        /// </summary>
        public override void Finish()
        {
            base.Finish();
            AddQuest(QuestID.region_3_quest_316);
        }

        public override void Init()
        {
            base.Init();
        }

        protected override void Remove()
        {
            base.Remove();
        }
    }
}
