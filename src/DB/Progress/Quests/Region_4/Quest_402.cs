/*
 * A region 4 quest with a single DragPerfectRace step. Its rewards are money, one
 * car_sport_fuel_T1 booster and one chip resource, and starting it opens the city map.
 */
using System;
using DB.Progress.Rewards;
using DB.Progress.Quests.Steps.Race;

namespace DB.Progress.Quests.Region_4
{
    public class Quest_402 : VisibleQuest
    {
        public Quest_402() : base(QuestID.region_4_quest_402, QuestType.important)
        {
            SetName("quest.name.region_4.quest_402");
            SetSteps(new QuestStep[]
            {
                new DragPerfectRace(this, 6, 160)
            });
            SetReward(new ProgressReward[]
            {
                new Money(9500),
                new DB.Progress.Rewards.Boosters(DB.Boosters.BoosterId.car_sport_fuel_T1,1),
                new Resources(ResourceID.chip, 1)
            });
        }

        public override string iconName => "race";

        public override void BeginExecution()
        {
            GoToCitymap();
        }

        public override void Finish()
        {
            // Chains to 403, which is added ahead of the base finish logic.
            Quest.AddQuest(QuestID.region_4_quest_403);
            base.Finish();
        }
    }
}
