/*
 * Defines an additional region 1 quest with one ChangeStyling step, a reward of plastic resources
 * and money, and the styling icon. Unlike the race quests, starting it returns the player to the
 * garage instead of going to the city map.
 */
using DB.Progress.Quests.Steps.Race;
using DB.Progress.Quests.Steps.Car;
using DB.Progress.Quests.Steps.Resources;
using DB.Progress.Rewards;

namespace DB.Progress.Quests.Region_1
{
    /// <summary>
    /// Put any styling variant on the car in the garage.
    /// </summary>
    public class CarStyling : VisibleQuest
    {
        public CarStyling() : base(QuestID.region_1_CarStyling, QuestType.additional)
        {
            SetName("quest.name.region_1.carStyling");
            SetSteps(new QuestStep[]
            {
                new ChangeStyling(this, 30)
            });
            SetReward(new ProgressReward[]
            {
                new Resources(ResourceID.plastic, 2),
                new Money(1500)
            });
        }

        public override string iconName { get { return "styling"; } }

        public override void BeginExecution()
        {
            ReturnToGarage();
        }
    }
}
