/*
 * Defines the important region 1 finishing quest with two steps in order: WinRandom with a count
 * of 5, then BestShifting limited to expert drag races with a count of 3. Unlike the other region
 * 1 quests, it rewards gold rather than money, along with aluminium. Starting it goes to the city
 * map.
 */
using DB.Progress.Quests.Steps.Race;
using DB.Progress.Quests.Steps.Car;
using DB.Progress.Quests.Steps.Resources;
using DB.Progress.Rewards;

namespace DB.Progress.Quests.Region_1
{
    /// <summary>
    /// The first region's last quest: five random race wins and three best shifts in expert races.
    /// </summary>
    public class FinishQuest : VisibleQuest
    {
        public FinishQuest() : base(QuestID.region_1_FinishQuest, QuestType.important)
        {
            SetName("quest.name.region_1.finishQuest");
            SetSteps(new QuestStep[]
            {
                new WinRandom(this, 5, 80),
                new BestShifting(this, 3, QuestStep.RaceTypeFilter.drag_expert, false, 80)
            });
            SetReward(new ProgressReward[]
            {
                new Resources(ResourceID.aluminium, 3),
                new Gold(5)
            });
        }

        public override string iconName { get { return "race"; } }

        public override void BeginExecution()
        {
            GoToCitymap();
        }
    }
}
