/*
 * A region 4 quest with one GetSilver step built with 20 and 20. It rewards money, one spring and
 * one bolt, and starting it opens the city map.
 */
using System;
using DB.Progress.Rewards;
using DB.Progress.Quests.Steps.Economic;

namespace DB.Progress.Quests.Region_4
{
    public class Quest_412 : VisibleQuest
    {
        public Quest_412() : base(QuestID.region_4_quest_412, QuestType.important)
        {
            SetName("quest.name.region_4.quest_412");
            SetSteps(new QuestStep[]
            {
                new GetSilver(this, 20, 20)
            });
            SetReward(new ProgressReward[]
            {
                new Money(4500),
                new Resources(ResourceID.spring, 1),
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
            base.Finish();
            // Adds 413 after the base finish, continuing the single-file chain.
            Quest.AddQuest(QuestID.region_4_quest_413);
        }
    }
}
