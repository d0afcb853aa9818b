/*
 * Defines an important region 1 quest with one WinExpert step for any race length and a count of
 * 2, rewarding a chip resource and money. It uses the race icon and starts by going to the city
 * map.
 */
using DB.Progress.Quests.Steps.Race;
using DB.Progress.Quests.Steps.Car;
using DB.Progress.Quests.Steps.Resources;
using DB.Progress.Rewards;

namespace DB.Progress.Quests.Region_1
{
    /// <summary>
    /// Win two expert drag races.
    /// </summary>
    public class ExpertWin_1 : VisibleQuest
    {
        public ExpertWin_1() : base(QuestID.region_1_WinExpert_1, QuestType.important)
        {
            SetName("quest.name.region_1.expertWin_1");
            SetSteps(new QuestStep[]
            {
                new WinExpert(this, QuestStep.RaceLengthFilter.any, 2, 60)
            });
            SetReward(new ProgressReward[]
            {
                new Resources(ResourceID.chip, 1),
                new Money(3000)
            });
        }

        public override string iconName { get { return "race"; } }

        public override void BeginExecution()
        {
            GoToCitymap();
        }

    }
}
