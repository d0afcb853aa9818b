/*
 * A region 4 quest with one UsingFuel_Rollon step from the Economic namespace. It rewards money,
 * titanium and two metal, and it opens the city map on start.
 */
using System;
using DB.Progress.Rewards;
using DB.Progress.Quests.Steps.Economic;

namespace DB.Progress.Quests.Region_4
{
    public class Quest_410 : VisibleQuest
    {
        public Quest_410() : base(QuestID.region_4_quest_410, QuestType.important)
        {
            SetName("quest.name.region_4.quest_410");
            SetSteps(new QuestStep[]
            {
                new UsingFuel_Rollon(this, 20, 190)
            });
            SetReward(new ProgressReward[]
            {
                new Money(7200),
                new Resources(ResourceID.titanium, 1),
                new Resources(ResourceID.metall, 2)
            });
        }

        public override string iconName => "race";

        public override void BeginExecution()
        {
            GoToCitymap();
        }

        public override void Finish()
        {
            // From here on base.Finish runs first, and the next quest, 411, is added afterwards.
            base.Finish();
            Quest.AddQuest(QuestID.region_4_quest_411);
        }
    }
}
