/*
 * Defines an important region 1 quest with a single BestShifting step over any race type, a reward
 * of lubricate resources and money, and the shifting icon. Starting it sends the player to the
 * city map. TireHeating_1 adds this quest when it finishes.
 */
using DB.Progress.Quests.Steps.Race;
using DB.Progress.Quests.Steps.Car;
using DB.Progress.Quests.Steps.Resources;
using DB.Progress.Rewards;

namespace DB.Progress.Quests.Region_1
{
    /// <summary>
    /// Make five best gear shifts in any races.
    /// </summary>
    public class BestSwitching_1 : VisibleQuest
    {
        public BestSwitching_1() : base(QuestID.region_1_BestSwitching_1, QuestType.important)
        {
            SetName("quest.name.region_1.bestSwitching_1");
            SetSteps(new QuestStep[]
            {
                new BestShifting(this, 5, QuestStep.RaceTypeFilter.any, false, 60)
            });
            SetReward(new ProgressReward[]
            {
                new Resources(ResourceID.lubricate, 2),
                new Money(2500)
            });
        }

        public override string iconName { get { return "shifting"; } }

        public override void BeginExecution()
        {
            GoToCitymap();
        }
    }
}
