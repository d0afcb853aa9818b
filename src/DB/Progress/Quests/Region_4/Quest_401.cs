/*
 * A region 4 quest with one WinExpert step filtered by RaceLengthFilter.any. It rewards money and
 * one metal resource, shows the race icon, and opens the city map when it starts.
 */
using System;
using DB.Progress.Rewards;
using DB.Progress.Quests.Steps.Race;

namespace DB.Progress.Quests.Region_4
{
    public class Quest_401 : VisibleQuest
    {
        public Quest_401() : base(QuestID.region_4_quest_401, QuestType.important)
        {
            SetName("quest.name.region_4.quest_401");
            SetSteps(new QuestStep[]
            {
                new WinExpert(this, QuestStep.RaceLengthFilter.any, 5, 150)
            });
            SetReward(new ProgressReward[]
            {
                new Money(6500),
                new Resources(ResourceID.metall, 1)
            });
        }

        public override string iconName => "race";

        public override void BeginExecution()
        {
            GoToCitymap();
        }

        public override void Finish()
        {
            // Quest 402 is added before base.Finish runs, which is the opposite of the order used
            // from Quest_410 onward.
            Quest.AddQuest(QuestID.region_4_quest_402);
            base.Finish();
        }
    }
}
