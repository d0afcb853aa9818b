/*
 * Defines an important region 1 quest with one TireHeating step and a reward of rubber and fuel;
 * starting it goes to the city map.
 */
using DB.Progress.Quests.Steps.Race;
using DB.Progress.Quests.Steps.Car;
using DB.Progress.Quests.Steps.Resources;
using DB.Progress.Rewards;

namespace DB.Progress.Quests.Region_1
{
    /// <summary>
    /// Heat the tires well before the start in three races; on finish it opens BestSwitching_1.
    /// </summary>
    public class TireHeating_1 : VisibleQuest
    {
        public TireHeating_1() : base(QuestID.region_1_TireHeating_1, QuestType.important)
        {
            SetName("quest.name.region_1.tireHeating_1");
            SetSteps(new QuestStep[]
            {
                new TireHeating(this, 0.8f, 3, 50)
            });
            SetReward(new ProgressReward[]
            {
                new Resources(ResourceID.rubber, 2),
                new Fuel(2)
            });
        }

        public override string iconName { get { return "heating"; } }

        public override void BeginExecution()
        {
            GoToCitymap();
        }

        public override void Finish()
        {
            // The base finish runs first and the follow-up quest BestSwitching_1 is added after
            // it, so the next quest appears only once this one is done.
            base.Finish();
            AddQuest(QuestID.region_1_BestSwitching_1);
        }
    }
}
