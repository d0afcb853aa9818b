/*
 * A region 4 quest with one WinNoHeating step that takes the float 0.2f plus two integers. It
 * rewards money, one wire and two rubber.
 */
using System;
using DB.Progress.Rewards;
using DB.Progress.Quests.Steps.Race;

namespace DB.Progress.Quests.Region_4
{
    public class Quest_413 : VisibleQuest
    {
        public Quest_413() : base(QuestID.region_4_quest_413, QuestType.important)
        {
            SetName("quest.name.region_4.quest_413");
            SetSteps(new QuestStep[]
            {
                new WinNoHeating(this, 0.2f, 7, 160)
            });
            SetReward(new ProgressReward[]
            {
                new Money(8400),
                new Resources(ResourceID.wire,1),
                new Resources(ResourceID.rubber, 2)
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
            // Unlocks 414 after base.Finish has run, keeping the region 4 chain single-file until
            // the fork that 414 opens.
            Quest.AddQuest(QuestID.region_4_quest_414);
        }
    }
}
