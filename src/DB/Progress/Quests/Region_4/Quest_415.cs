/*
 * A region 4 quest with one TireHeating step built with 1, 5 and 180. It rewards money and two
 * titaniumTube, and starting it opens the city map.
 */
using System;
using DB.Progress.Rewards;
using DB.Progress.Quests.Steps.Race;

namespace DB.Progress.Quests.Region_4
{
    public class Quest_415 : VisibleQuest
    {
        public Quest_415() : base(QuestID.region_4_quest_415, QuestType.important)
        {
            SetName("quest.name.region_4.quest_415");
            SetSteps(new QuestStep[]
            {
                new TireHeating(this, 1, 5, 180)
            });
            SetReward(new ProgressReward[]
            {
                new Money(6500),
                new Resources(ResourceID.titaniumTube, 2)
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
            // Unlocks 416 after base finishing.
            Quest.AddQuest(QuestID.region_4_quest_416);
        }
    }
}
