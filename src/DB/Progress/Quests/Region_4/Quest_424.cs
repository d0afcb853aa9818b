/*
 * A region 4 quest with one BestShifting step on RaceTypeFilter.any with its flag set to true,
 * unlike 416 and 426. It rewards money and one smallWheel.
 */
using System;
using DB.Progress.Rewards;
using DB.Progress.Quests.Steps.Race;

namespace DB.Progress.Quests.Region_4
{
    public class Quest_424 : VisibleQuest
    {
        public Quest_424() : base(QuestID.region_4_quest_424, QuestType.important)
        {
            SetName("quest.name.region_4.quest_424");
            SetSteps(new QuestStep[]
            {
                new BestShifting(this, 15, QuestStep.RaceTypeFilter.any, true, 180)
            });
            SetReward(new ProgressReward[]
            {
                new Money(8300),
                new Resources(ResourceID.smallWheel, 1)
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
            // Adds 433 before 425, and both open together.
            Quest.AddQuest(QuestID.region_4_quest_433);
            Quest.AddQuest(QuestID.region_4_quest_425);
        }
    }
}
