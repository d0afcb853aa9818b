/*
 * A region 4 quest with one RollonReaction step. It rewards money, two rubber and two plastic, and
 * when it finishes it may also open 423.
 */
using System;
using DB.Progress.Rewards;
using DB.Progress.Quests.Steps.Race;

namespace DB.Progress.Quests.Region_4
{
    public class Quest_422 : VisibleQuest
    {
        public Quest_422() : base(QuestID.region_4_quest_422, QuestType.important)
        {
            SetName("quest.name.region_4.quest_422");
            SetSteps(new QuestStep[]
            {
                new RollonReaction(this, 0.3f, 6, 180)
            });
            SetReward(new ProgressReward[]
            {
                new Money(7000),
                new Resources(ResourceID.rubber, 2),
                new Resources(ResourceID.plastic, 2)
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
            // 432 is added every time this quest finishes.
            Quest.AddQuest(QuestID.region_4_quest_432);
            // 423 is added here only when 418 is already completed and Quest.CheckCreateAllowed
            // approves it; 418's own Finish adds 423 without this check, so either path can open
            // it.
            if (Quest.GetComplited(QuestID.region_4_quest_418) && Quest.CheckCreateAllowed(QuestID.region_4_quest_423))
            {
                Quest.AddQuest(QuestID.region_4_quest_423);
            }
        }
    }
}
