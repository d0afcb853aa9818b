/*
 * Sets up an important quest with two steps: SpendBoosters from the economic steps and UsingFuel.
 * Its reward is money, nitro-capacity boosters, reward-processing boosters and metal. Handicap
 * adds this quest. Finishing it adds Supershifter, the last quest on that branch.
 */
using System;
using System.Collections.Generic;
using DB.Progress.Quests.Steps.Resources;
using DB.Progress.Quests.Steps.Economic;
using DB.Progress.Rewards;
// using DB.GUI.Menu.Region; (no such namespace in this version: a DB.GUI.Menu namespace would hide LanteTra.UI.Menu)

namespace DB.Progress.Quests.Region_2
{
    public class Spender : VisibleQuest
    {
        public override string iconName { get { return "economic"; } }

        public Spender() : base(QuestID.region_2_Spender, QuestType.important)
        {
            SetName("quest.name.region_2.spender");

            // SpendBoosters is steps[0] and UsingFuel is steps[1], following the array order.
            SetSteps(new QuestStep[] { new SpendBoosters(this, 12, 90), new UsingFuel(this, 20, 40) });

            SetReward(new ProgressReward[]
               {
                    new Money(3000),
                    new Rewards.Boosters(Boosters.BoosterId.car_nitro_capacity_T1,5),
                    new Rewards.Boosters(Boosters.BoosterId.economy_reward_processing_T2,3),
                    new Resources(ResourceID.metall,3)
               });
        }

        public override void BeginExecution()
        {
            GoToCitymap();
        }
        /// <summary>
        /// Complite, Init and Remove only forward to the base class.
        /// </summary>
        public override void Complite()
        {
            base.Complite();
        }
        public override void Finish()
        {
            base.Finish();
            // Supershifter is added only after the base finish logic has run.
            AddQuest(QuestID.region_2_Supershifter);
        }

        public override void Init()
        {
            base.Init();
        }

        protected override void Remove()
        {
            base.Remove();
        }
    }
}
