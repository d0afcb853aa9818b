/*
 * A region 4 quest with one BestShifting step limited to RaceTypeFilter.drag_expert, with its flag
 * set to false. It rewards money, one titaniumTube and ten Gold.
 */
using System;
using DB.Progress.Rewards;
using DB.Progress.Quests.Steps.Race;

namespace DB.Progress.Quests.Region_4
{
    public class Quest_416 : VisibleQuest
    {
        public Quest_416() : base(QuestID.region_4_quest_416, QuestType.important)
        {
            SetName("quest.name.region_4.quest_416");
            SetSteps(new QuestStep[]
            {
                new BestShifting(this, 30, QuestStep.RaceTypeFilter.drag_expert, false, 180)
            });
            SetReward(new ProgressReward[]
            {
                new Money(9100),
                new Resources(ResourceID.titaniumTube, 1),
                new Gold(10)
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
            // Forks into 417 and 419, added in that order.
            Quest.AddQuest(QuestID.region_4_quest_417);
            Quest.AddQuest(QuestID.region_4_quest_419);
        }
    }
}
