/*
 * A region 4 quest with one OpenChest step from the Economic namespace. It rewards money and five
 * Fuel.
 */
using System;
using DB.Progress.Rewards;
using DB.Progress.Quests.Steps.Economic;

namespace DB.Progress.Quests.Region_4
{
    public class Quest_417 : VisibleQuest
    {
        public Quest_417() : base(QuestID.region_4_quest_417, QuestType.important)
        {
            SetName("quest.name.region_4.quest_417");
            SetSteps(new QuestStep[]
            {
                new OpenChest(this, 5, 200)
            });
            SetReward(new ProgressReward[]
            {
                new Money(11000),
                new Fuel(5)
            });
        }

        public override string iconName => "race";

        public override void BeginExecution()
        {
            GoToCitymap();
        }

        public override void Finish()
        {
            // No successor is added, which closes the branch from 416 to 417.
            base.Finish();
        }
    }
}
