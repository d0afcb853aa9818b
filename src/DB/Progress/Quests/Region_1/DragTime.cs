/*
 * Defines an important region 1 quest whose only step is a DragWinTime with the quarter-mile
 * length filter, rewarding metal resources and money under the race icon. Starting it goes to the
 * city map. The two float arguments, 16.6 and 15.5, are passed to the step as given.
 */
using DB.Progress.Quests.Steps.Race;
using DB.Progress.Quests.Steps.Car;
using DB.Progress.Quests.Steps.Resources;
using DB.Progress.Rewards;

namespace DB.Progress.Quests.Region_1
{
    /// <summary>
    /// Win a quarter-mile drag race in 15.5 s or better, in a car the player owns.
    /// </summary>
    public class DragTime : VisibleQuest
    {
        public DragTime() : base(QuestID.region_1_DragTime_1, QuestType.important)
        {
            SetName("quest.name.region_1.dragTime_1");
            SetSteps(new QuestStep[]
            {
                new DragWinTime(this, 16.6f, 15.5f, QuestStep.RaceLengthFilter.quarter, 40)
            });
            SetReward(new ProgressReward[]
            {
                new Resources(ResourceID.metall, 2),
                new Money(2000)
            });
        }

        public override string iconName { get { return "race"; } }

        public override void BeginExecution()
        {
            GoToCitymap();
        }
    }
}
