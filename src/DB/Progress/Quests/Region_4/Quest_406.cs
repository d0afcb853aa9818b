/*
 * A region 4 quest with one WinRandomAtRow step. Its rewards are money, one economy_card_T2
 * booster and two rubber, and starting it opens the city map.
 */
using System;
using DB.Progress.Rewards;
using DB.Progress.Quests.Steps.Race;

namespace DB.Progress.Quests.Region_4
{
    public class Quest_406 : VisibleQuest
    {
        public Quest_406() : base(QuestID.region_4_quest_406, QuestType.important)
        {
            SetName("quest.name.region_4.quest_406");
            SetSteps(new QuestStep[]
            {
                new WinRandomAtRow(this, 6, 170)
            });
            SetReward(new ProgressReward[]
            {
                new Money(7800),
                new DB.Progress.Rewards.Boosters(DB.Boosters.BoosterId.economy_card_T2, 1),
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
            // The only successor is 409, which is queued before the base finish logic.
            Quest.AddQuest(QuestID.region_4_quest_409);
            base.Finish();
        }
    }
}
