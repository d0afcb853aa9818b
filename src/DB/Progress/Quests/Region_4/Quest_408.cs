/*
 * A region 4 quest with two FarmResource steps, one for metal and one for plastic, each built with
 * the numbers 10 and 80. It rewards money, aluminium and plastic.
 */
using System;
using DB.Progress.Rewards;
using DB.Progress.Quests.Steps.Resources;

namespace DB.Progress.Quests.Region_4
{
    public class Quest_408 : VisibleQuest
    {
        public Quest_408() : base(QuestID.region_4_quest_408, QuestType.important)
        {
            SetName("quest.name.region_4.quest_408");
            SetSteps(new QuestStep[]
            {
                new FarmResource(this, ResourceID.metall, 10, 80),
                new FarmResource(this, ResourceID.plastic, 10, 80)
            });
            SetReward(new ProgressReward[]
            {
                new Money(10000),
                new Resources(ResourceID.aluminium, 2),
                new Resources(ResourceID.plastic, 2)
            });
        }

        public override string iconName => "race";

        public override void BeginExecution()
        {
            GoToCitymap();
        }

        public override void Finish()
        {
            // Nothing further is unlocked, so the branch from 405 to 408 ends here.
            base.Finish();
        }
    }
}
