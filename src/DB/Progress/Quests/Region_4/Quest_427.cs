/*
 * A region 4 quest with one RollonMinReaction step built with 2, 5 and 170. It rewards money, two
 * bolts and one spring.
 */
using System;
using DB.Progress.Rewards;
using DB.Progress.Quests.Steps.Race;

namespace DB.Progress.Quests.Region_4
{
    public class Quest_427 : VisibleQuest
    {
        public Quest_427() : base(QuestID.region_4_quest_427, QuestType.important)
        {
            SetName("quest.name.region_4.quest_427");
            SetSteps(new QuestStep[]
            {
                new RollonMinReaction(this, 2, 5, 170)
            });
            SetReward(new ProgressReward[]
            {
                new Money(7700),
                new Resources(ResourceID.bolt, 2),
                new Resources(ResourceID.spring, 1)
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
            // Forks into 428 and 434, added in that order after base finishing.
            Quest.AddQuest(QuestID.region_4_quest_428);
            Quest.AddQuest(QuestID.region_4_quest_434);
        }
    }
}
