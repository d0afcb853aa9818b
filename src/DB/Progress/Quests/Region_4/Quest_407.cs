/*
 * A region 4 quest whose single step, WinTournament, comes from the Activity step namespace and
 * takes only the quest and one number. It rewards money, four metal and ten Gold.
 */
using System;
using DB.Progress.Rewards;
using DB.Progress.Quests.Steps.Activity;

namespace DB.Progress.Quests.Region_4
{
    public class Quest_407 : VisibleQuest
    {
        public Quest_407() : base(QuestID.region_4_quest_407, QuestType.important)
        {
            SetName("quest.name.region_4.quest_407");
            SetSteps(new QuestStep[]
            {
                new WinTournament(this, 150)
            });
            SetReward(new ProgressReward[]
            {
                new Money(9300),
                new Resources(ResourceID.metall, 4),
                new Gold(10)
            });
        }

        public override string iconName => "race";

        public override void BeginExecution()
        {
            GoToCitymap();
        }

        public override void Finish()
        {
            // No follow-up is added, so the branch from 404 to 407 ends here.
            base.Finish();
        }
    }
}
