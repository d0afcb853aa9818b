/*
 * A region 4 quest with one WinTournamentRaceBoosters step that pays money and one pipe resource.
 * The city map opens when the quest begins.
 */
using System;
using DB.Progress.Rewards;
using DB.Progress.Quests.Steps.Race;

namespace DB.Progress.Quests.Region_4
{
    public class Quest_405 : VisibleQuest
    {
        public Quest_405() : base(QuestID.region_4_quest_405, QuestType.important)
        {
            SetName("quest.name.region_4.quest_405");
            SetSteps(new QuestStep[]
            {
                new WinTournamentRaceBoosters(this, 5, 170)
            });
            SetReward(new ProgressReward[]
            {
                new Money(6700),
                new Resources(ResourceID.pipe, 1)
            });
        }

        public override string iconName => "race";

        public override void BeginExecution()
        {
            GoToCitymap();
        }

        public override void Finish()
        {
            // Opens two follow-ups, 406 and 408, so this branch forks again after the split at
            // 404.
            Quest.AddQuest(QuestID.region_4_quest_406);
            Quest.AddQuest(QuestID.region_4_quest_408);
            base.Finish();
        }
    }
}
