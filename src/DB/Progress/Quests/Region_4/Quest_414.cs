/*
 * A region 4 quest with one WinWithoutNitro step filtered by RaceTypeFilter.any. It pays money and
 * one carbone resource, and starting it opens the city map.
 */
using System;
using DB.Progress.Rewards;
using DB.Progress.Quests.Steps.Race;

namespace DB.Progress.Quests.Region_4
{
    public class Quest_414 : VisibleQuest
    {
        public Quest_414() : base(QuestID.region_4_quest_414, QuestType.important)
        {
            SetName("quest.name.region_4.quest_414");
            SetSteps(new QuestStep[]
            {
                new WinWithoutNitro(this, 10, QuestStep.RaceTypeFilter.any, 180)
            });
            SetReward(new ProgressReward[]
            {
                new Money(7800),
                new Resources(ResourceID.carbone, 1)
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
            // This is the widest fork in the region: 415, 418 and 420 are all added, in that
            // order, after base.Finish, so three branches run in parallel.
            Quest.AddQuest(QuestID.region_4_quest_415);
            Quest.AddQuest(QuestID.region_4_quest_418);
            Quest.AddQuest(QuestID.region_4_quest_420);
        }
    }
}
