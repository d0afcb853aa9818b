/*
 * A region 4 quest with one ExpertSlowRection step built with 0.3f, 5 and 180. Its rewards are
 * money and one small chest.
 */
using System;
using DB.Progress.Rewards;
using DB.Progress.Quests.Steps.Race;

namespace DB.Progress.Quests.Region_4
{
    public class Quest_421 : VisibleQuest
    {
        public Quest_421() : base(QuestID.region_4_quest_421, QuestType.important)
        {
            SetName("quest.name.region_4.quest_421");
            SetSteps(new QuestStep[]
            {
                new ExpertSlowRection(this, 0.3f, 5, 180)
            });
            SetReward(new ProgressReward[]
            {
                new Money(5400),
                new DB.Progress.Rewards.Chest(DB.Chest.ChestType.small, 1)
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
            // Adds 422 after the base finish, keeping the third branch from 414 in line.
            Quest.AddQuest(QuestID.region_4_quest_422);
        }
    }
}
