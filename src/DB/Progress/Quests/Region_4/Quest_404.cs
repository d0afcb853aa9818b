/*
 * A region 4 quest built on one NeckAndNeck step whose second argument is the float 0.05f. It
 * rewards money, ten Gold and one clamp.
 */
using System;
using DB.Progress.Rewards;
using DB.Progress.Quests.Steps.Race;

namespace DB.Progress.Quests.Region_4
{
    public class Quest_404 : VisibleQuest
    {
        public Quest_404() : base(QuestID.region_4_quest_404, QuestType.important)
        {
            SetName("quest.name.region_4.quest_404");
            SetSteps(new QuestStep[]
            {
                new NeckAndNeck(this, 0.05f, 7, 160)
            });
            SetReward(new ProgressReward[]
            {
                new Money(7400),
                new Gold(10),
                new Resources(ResourceID.clamp, 1)
            });
        }

        public override string iconName => "race";

        public override void BeginExecution()
        {
            GoToCitymap();
        }

        public override void Finish()
        {
            // Splits the chain: 405 and 407 are both added, in that order, before base.Finish.
            Quest.AddQuest(QuestID.region_4_quest_405);
            Quest.AddQuest(QuestID.region_4_quest_407);
            base.Finish();
        }
    }
}
