/*
 * A region 4 quest with one ExpertRection step that takes the float 0.075f and two integers. It
 * rewards money and one trippleLobedHelix.
 */
using System;
using DB.Progress.Rewards;
using DB.Progress.Quests.Steps.Race;

namespace DB.Progress.Quests.Region_4
{
    public class Quest_420 : VisibleQuest
    {
        public Quest_420() : base(QuestID.region_4_quest_420, QuestType.important)
        {
            SetName("quest.name.region_4.quest_420");
            SetSteps(new QuestStep[]
            {
                new ExpertRection(this, 0.075f, 5, 180)
            });
            SetReward(new ProgressReward[]
            {
                new Money(9100),
                new Resources(ResourceID.trippleLobedHelix, 1)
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
            // Continues the third branch from 414 by adding 421.
            Quest.AddQuest(QuestID.region_4_quest_421);
        }
    }
}
