/*
 * A region 4 quest with one DragBestStarting step whose flag argument is true. It rewards money, a
 * car_nitro_capacity_T2 booster and a car_preheat_T2 booster, and opens the city map on start.
 */
using System;
using DB.Progress.Rewards;
using DB.Progress.Quests.Steps.Race;

namespace DB.Progress.Quests.Region_4
{
    public class Quest_411 : VisibleQuest
    {
        public Quest_411() : base(QuestID.region_4_quest_411, QuestType.important)
        {
            SetName("quest.name.region_4.quest_411");
            SetSteps(new QuestStep[]
            {
                new DragBestStarting(this, 3, true, 180)
            });
            SetReward(new ProgressReward[]
            {
                new Money(6800),
                new DB.Progress.Rewards.Boosters(DB.Boosters.BoosterId.car_nitro_capacity_T2, 1),
                new DB.Progress.Rewards.Boosters(DB.Boosters.BoosterId.car_preheat_T2, 1)
            });
        }

        public override string iconName => "race";

        public override void BeginExecution()
        {
            GoToCitymap();
        }

        public override void Finish()
        {
            base.Finish();
            // Unlocks 412 once the base finishing logic has run.
            Quest.AddQuest(QuestID.region_4_quest_412);
        }
    }
}
