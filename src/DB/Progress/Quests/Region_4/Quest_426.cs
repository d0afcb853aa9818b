/*
 * A region 4 quest with one BestShifting step limited to RaceTypeFilter.drag_rollon, with its flag
 * set to false. It rewards money and one car_preheat_T3 booster.
 */
using System;
using DB.Progress.Rewards;
using DB.Progress.Quests.Steps.Race;

namespace DB.Progress.Quests.Region_4
{
    public class Quest_426 : VisibleQuest
    {
        public Quest_426() : base(QuestID.region_4_quest_426, QuestType.important)
        {
            SetName("quest.name.region_4.quest_426");
            SetSteps(new QuestStep[]
            {
                new BestShifting(this, 17, QuestStep.RaceTypeFilter.drag_rollon, false, 170)
            });
            SetReward(new ProgressReward[]
            {
                new Money(6400),
                new DB.Progress.Rewards.Boosters(DB.Boosters.BoosterId.car_preheat_T3, 1)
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
            // Adds 427 after base.Finish.
            Quest.AddQuest(QuestID.region_4_quest_427);
        }
    }
}
