/*
 * Defines a batch of region 3 quests as VisibleQuest subclasses: Quest_316, Quest_317, Quest_318,
 * Quest_320, Quest_321, Quest_322 and ThroughHardship. Each constructor registers its QuestID as
 * an important quest, then hands a name key, an array of steps and an array of rewards to the
 * base-class setters. Every quest shows the "race" icon and sends the player to the city map when
 * execution begins. Finish runs the base logic first and then unlocks follow-ups through
 * Quest.AddQuest, so 316 leads to 317, which opens 318 and 319, and 320 opens 321 and 322. The
 * Complite, Init and Remove overrides only forward to the base.
 */
using System;
using System.Collections.Generic;
// using DG.Tweening; (no such namespace in this version)
using LanteTra.Common;
using DB.Progress.Rewards;
using DB.Progress.Quests;
using DB.Progress.Quests.Steps.Race;
namespace DB.Progress.Quests.Region_3
{
    /// <summary>
    /// A single-step quest whose only successor is 317, added in Finish.
    /// </summary>
    public class Quest_316 : VisibleQuest
    {
        public Quest_316() : base(QuestID.region_3_quest_316, QuestType.important)
        {
            SetName("quest.name.region_3.quest_316");
            // There is only one step, so completing this DragBestStarting step completes the whole
            // quest; this quest is passed as its first argument, like every step in the file.
            SetSteps(new DB.Progress.Quests.QuestStep[]
            {
                new DragBestStarting(this,4,true,160)
            });
            // Three rewards of different kinds: money, then two resource grants keyed by
            // ResourceID with counts 2 and 1.
            SetReward(new DB.Progress.ProgressReward[]
            {
                new Money(7500),
                new Resources(ResourceID.aluminium,2),
                new Resources(ResourceID.metall,1)
            });
        }

        public override string iconName
        {
            get
            {
                return "race";
            }
        }
        /// <summary>
        /// Starting the quest only navigates to the city map; no step or reward state is touched
        /// here.
        /// </summary>
        public override void BeginExecution()
        {
            this.GoToCitymap();
        }

        public override void Complite()
        {
            base.Complite();
        }

        public override void Finish()
        {
            base.Finish();
            // This runs after base.Finish, so the follow-up is added only once this quest's own
            // finishing work has completed.
            Quest.AddQuest(QuestID.region_3_quest_317);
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

    public class Quest_317 : VisibleQuest
    {
        public Quest_317() : base(QuestID.region_3_quest_317, QuestType.important)
        {
            SetName("quest.name.region_3.quest_317");
            SetSteps(new DB.Progress.Quests.QuestStep[]{
                new WinRollon(this,10,220)
            });
            // Booster rewards name their BoosterId with the full namespace; the counts granted are
            // 2 and 4.
            SetReward(new DB.Progress.ProgressReward[]{
                new Money(6000),
                new DB.Progress.Rewards.Boosters(DB.Boosters.BoosterId.car_sport_fuel_T2,2),
                new DB.Progress.Rewards.Boosters(DB.Boosters.BoosterId.economy_reward_processing_T2,4)
            });
        }

        public override string iconName
        {
            get
            {
                return "race";
            }

        }
        public override void BeginExecution()
        {
            this.GoToCitymap();
        }

        public override void Complite()
        {
            base.Complite();
        }

        public override void Finish()
        {
            base.Finish();
            // Finishing 317 branches into two quests at once, 318 and 319, added in that order.
            Quest.AddQuest(QuestID.region_3_quest_318);
            Quest.AddQuest(QuestID.region_3_quest_319);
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


    public class Quest_318 : VisibleQuest
    {
        public Quest_318() : base(QuestID.region_3_quest_318, QuestType.important)
        {
            SetName("quest.name.region_3.quest_318");
            // Two steps kept in array order, UsingFuel and then SpendBoosters, each taken from its
            // own step namespace.
            SetSteps(new DB.Progress.Quests.QuestStep[]{
                new DB.Progress.Quests.Steps.Economic.UsingFuel(this,30,80),
                new DB.Progress.Quests.Steps.Resources.SpendBoosters(this,20,110)
            });
            SetReward(new DB.Progress.ProgressReward[]{
                new Money(8000),
                new DB.Progress.Rewards.Boosters(DB.Boosters.BoosterId.pers_reaction_T3,2),
                new Resources(ResourceID.plastic,2)
            });
        }

        public override string iconName
        {
            get
            {
                return "race";
            }

        }
        public override void BeginExecution()
        {
            this.GoToCitymap();
        }

        public override void Complite()
        {
            base.Complite();
        }

        /// <summary>
        /// No follow-up quest is added, so the 317 to 318 branch ends here.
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

    public class Quest_320 : VisibleQuest
    {
        public Quest_320() : base(QuestID.region_3_quest_320, QuestType.important)
        {
            SetName("quest.name.region_3.quest_320");
            SetSteps(new DB.Progress.Quests.QuestStep[]{
                new DragPerfectRace(this,8,190)
            });

          
            SetReward(new DB.Progress.ProgressReward[]{
                new Money(6000),
                new Gold(10)
            });
        }

        public override string iconName
        {
            get
            {
                return "race";
            }

        }
        public override void BeginExecution()
        {
            this.GoToCitymap();
        }

        public override void Complite()
        {
            base.Complite();
        }

        public override void Finish()
        {
            base.Finish();
            // Both follow-ups, 321 and 322, are added together, so they are open in parallel after
            // 320.
            Quest.AddQuest(QuestID.region_3_quest_321);
            Quest.AddQuest(QuestID.region_3_quest_322);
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

    public class Quest_321 : VisibleQuest
    {
        public Quest_321() : base(QuestID.region_3_quest_321, QuestType.important)
        {
            SetName("quest.name.region_3.quest_321");
            // NeckAndNeck takes a float as its second argument (0.03f here), unlike the
            // integer-only steps above.
            SetSteps(new DB.Progress.Quests.QuestStep[]{
                new NeckAndNeck(this,0.03f,6,190)
            });

            SetReward(new DB.Progress.ProgressReward[]{
                new Money(9000)
            });
        }

        public override string iconName
        {
            get
            {
                return "race";
            }

        }
        public override void BeginExecution()
        {
            this.GoToCitymap();
        }

        public override void Complite()
        {
            base.Complite();
        }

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

    public class Quest_322 : VisibleQuest
    {
        public Quest_322() : base(QuestID.region_3_quest_322, QuestType.important)
        {
            SetName("quest.name.region_3.quest_322");
            // Two steps: a drag-start step and a BestShifting step filtered with
            // RaceTypeFilter.any, both built with false as their flag argument.
            SetSteps(new DB.Progress.Quests.QuestStep[]{
                new DragBestStarting(this,30,false,150),
                new BestShifting(this,100,QuestStep.RaceTypeFilter.any,false,150)
            });
            // The single reward of 25000 money is the largest money reward in this file.
            SetReward(new DB.Progress.ProgressReward[]{
                new Money(25000)
            });
        }
        public override string iconName
        {
            get
            {
                return "race";
            }

        }
        public override void BeginExecution()
        {
            this.GoToCitymap();
        }

        public override void Complite()
        {
            base.Complite();
        }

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

    public class ThroughHardship : VisibleQuest
    {
        public ThroughHardship() : base(QuestID.region_3_ThroughHardship, QuestType.important)
        {
            SetName("quest.name.region_3.thoughHardship");

            SetSteps(new DB.Progress.Quests.QuestStep[]{
                new DB.Progress.Quests.Steps.Race.WinNoHeating(this,0.25f,6,80),
                new DB.Progress.Quests.Steps.Race.WithoutShifting(this, 5, DB.Progress.Quests.QuestStep.RaceTypeFilter.any,80)
            });
            SetReward(new DB.Progress.ProgressReward[]{
                new Money(8700),
                new Resources(ResourceID.rubber,1),
                new DB.Progress.Rewards.Boosters(DB.Boosters.BoosterId.car_nitro_capacity_T2,2)
            });
        }
        public override string iconName
        {
            get
            {
                return "race";
            }

        }
        public override void BeginExecution()
        {
            this.GoToCitymap();
        }

        public override void Complite()
        {
            base.Complite();
        }

        public override void Finish()
        {
            base.Finish();
            // Finishing this quest opens region_3_quest_302, a lower-numbered quest rather than
            // the next one in sequence.
            Quest.AddQuest(QuestID.region_3_quest_302);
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
