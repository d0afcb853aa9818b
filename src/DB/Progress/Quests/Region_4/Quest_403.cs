/*
 * A region 4 quest with one WithoutShiftingAndStarting step. It pays money, five Fuel and one
 * bolt, and starting it only navigates to the city map.
 */
using System;
using DB.Progress.Rewards;
using DB.Progress.Quests.Steps.Race;

namespace DB.Progress.Quests.Region_4
{
    public class Quest_403 : VisibleQuest
    {
        public Quest_403() : base(QuestID.region_4_quest_403, QuestType.important)
        {
            SetName("quest.name.region_4.quest_403");
            SetSteps(new QuestStep[]
            {
                new WithoutShiftingAndStarting(this, 5, 160)
            });
            SetReward(new ProgressReward[]
            {
                new Money(8500),
                new Fuel(5),
                new Resources(ResourceID.bolt, 1)
            });
        }

        public override string iconName => "race";

        public override void BeginExecution()
        {
            GoToCitymap();
        }

        public override void Finish()
        {
            // Queues 404 before base.Finish, keeping the order used by 401 and 402.
            Quest.AddQuest(QuestID.region_4_quest_404);
            base.Finish();
        }
    }
}
