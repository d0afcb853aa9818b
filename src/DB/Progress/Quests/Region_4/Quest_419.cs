/*
 * A region 4 quest with one WinTournamentRace step built with 50 and 200. It rewards money and
 * five metal, and starting it opens the city map.
 */
using System;
using DB.Progress.Rewards;
using DB.Progress.Quests.Steps.Race;

namespace DB.Progress.Quests.Region_4
{
    public class Quest_419 : VisibleQuest
    {
        public Quest_419() : base(QuestID.region_4_quest_419, QuestType.important)
        {
            SetName("quest.name.region_4.quest_419");
            SetSteps(new QuestStep[]
            {
                new WinTournamentRace(this, 50, 200)
            });
            SetReward(new ProgressReward[]
            {
                new Money(12500),
                new Resources(ResourceID.metall, 5)
            });
        }

        public override string iconName => "race";

        public override void BeginExecution()
        {
            GoToCitymap();
        }

        public override void Finish()
        {
            // No follow-up is added, which ends the branch from 416 to 419.
            base.Finish();
        }
    }
}
