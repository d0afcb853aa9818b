/*
 * A region 4 quest with one DragWinTime step given 12, the float 9.4f and
 * RaceLengthFilter.quarter. Besides money and titanium, it grants one skill point tagged with its
 * own AdditionSkillpointsSource.
 */
using System;
using DB.Progress.Rewards;
using DB.Progress.Quests.Steps.Race;

namespace DB.Progress.Quests.Region_4
{
    public class Quest_418 : VisibleQuest
    {
        public Quest_418() : base(QuestID.region_4_quest_418, QuestType.important)
        {
            SetName("quest.name.region_4.quest_418");
            SetSteps(new QuestStep[]
            {
                new DragWinTime(this, 12, 9.4f, QuestStep.RaceLengthFilter.quarter, 200)
            });
            SetReward(new ProgressReward[]
            {
                new SkillPoints(AdditionSkillpointsSource.region_4_quest_418, 1),
                new Money(6400),
                new Resources(ResourceID.titanium, 1)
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
            // Adds 423 with no check; Quest_422 also adds 423, but only when this quest is
            // completed and creation is allowed.
            Quest.AddQuest(QuestID.region_4_quest_423);
        }
    }
}
