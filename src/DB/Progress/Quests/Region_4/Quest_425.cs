/*
 * A region 4 quest with one DragGoodStarting step. It rewards money and twenty Gold, and starting
 * it opens the city map.
 */
using System;
using DB.Progress.Rewards;
using DB.Progress.Quests.Steps.Race;

namespace DB.Progress.Quests.Region_4
{
    public class Quest_425 : VisibleQuest
    {
        public Quest_425() : base(QuestID.region_4_quest_425, QuestType.important)
        {
            SetName("quest.name.region_4.quest_425");
            SetSteps(new QuestStep[]
            {
                new DragGoodStarting(this, 20, 180)
            });
            SetReward(new ProgressReward[]
            {
                new Money(7000),
                new Gold(20)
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
            // Unlocks 426 once the base finishing logic is done.
            Quest.AddQuest(QuestID.region_4_quest_426);
        }
    }
}
