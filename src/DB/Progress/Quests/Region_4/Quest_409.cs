/*
 * A region 4 quest with one LoseExpert step. Its rewards are money, five Fuel and ten Gold, and
 * starting it opens the city map.
 */
using System;
using DB.Progress.Rewards;
using DB.Progress.Quests.Steps.Race;

namespace DB.Progress.Quests.Region_4
{
    public class Quest_409 : VisibleQuest
    {
        public Quest_409() : base(QuestID.region_4_quest_409, QuestType.important)
        {
            SetName("quest.name.region_4.quest_409");
            SetSteps(new QuestStep[]
            {
                new LoseExpert(this, 10, 160)
            });
            SetReward(new ProgressReward[]
            {
                new Money(5000),
                new Fuel(5),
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
            // Adds 410 before base.Finish; this is the last quest in the run to use that order.
            Quest.AddQuest(QuestID.region_4_quest_410);
            base.Finish();
        }
    }
}
