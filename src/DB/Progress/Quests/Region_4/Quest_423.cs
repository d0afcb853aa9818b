/*
 * A region 4 quest with one GoodHeatingAndGoodShifting step. It rewards money and two carbone, and
 * it can be opened from Quest_418 or Quest_422.
 */
using System;
using DB.Progress.Rewards;
using DB.Progress.Quests.Steps.Race;

namespace DB.Progress.Quests.Region_4
{
    public class Quest_423 : VisibleQuest
    {
        public Quest_423() : base(QuestID.region_4_quest_423, QuestType.important)
        {
            SetName("quest.name.region_4.quest_423");
            SetSteps(new QuestStep[]
            {
                new GoodHeatingAndGoodShifting(this, 5, 175)
            });
            SetReward(new ProgressReward[]
            {
                new Money(6900),
                new Resources(ResourceID.carbone, 2)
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
            // Adds 424 after base.Finish.
            Quest.AddQuest(QuestID.region_4_quest_424);
        }
    }
}
