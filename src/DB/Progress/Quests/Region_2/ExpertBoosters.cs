/*
 * Defines an additional region 2 quest with one SpendBoosters step that counts 3 uses in expert
 * drag races, rewarding a wire resource and money under the boosters icon. Starting it goes to the
 * city map.
 */
using DB.Progress.Quests.Steps.Race;
using DB.Progress.Quests.Steps.Car;
using DB.Progress.Quests.Steps.Resources;
using DB.Progress.Rewards;

namespace DB.Progress.Quests.Region_2
{
    /// <summary>
    /// Use three boosters in expert drag races.
    /// </summary>
    public class ExpertBoosters : VisibleQuest
    {
        public ExpertBoosters() : base(QuestID.region_2_ExpertBoosters, QuestType.additional)
        {
            SetName("quest.name.region_2.expertBoosters");
            SetSteps(new QuestStep[]
            {
                new SpendBoosters(this, 3, QuestStep.RaceTypeFilter.drag_expert, 60)
            });
            SetReward(new ProgressReward[]
            {
                new Resources(ResourceID.wire, 1),
                new Money(4000)
            });
        }

        public override string iconName { get { return "boosters"; } }

        public override void BeginExecution()
        {
            GoToCitymap();
        }
    }
}
