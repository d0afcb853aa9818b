/*
 * Counts fuel the player spends. Each fuel-spend event from the manager adds its delta to the
 * Incremental count, whatever activity spent it.
 */
using DB.Events;
using LanteTra;
using LanteTra.Common;
using System;

namespace DB.Progress.Quests.Steps.Economic
{
    public class UsingFuel : Incremental
    {
        public UsingFuel(Quest quest, int needCount,int skipPrice) : base(quest, needCount,skipPrice)
        {
            className = "UsingFuel";
            name = Localization.GetFormatetString("quest.step.name.spendFuel", needCount);
        }
        public override void BindEvents()
        {
            base.BindEvents();
            Manager.onFuelDecrement += FuelDecrement;
        }
        void FuelDecrement(Resource_FuelSpend evnt)
        {
            // Nothing is filtered here: every spend counts, unlike the rollon-only step.
            IncrementCount(evnt.delta);
        }
        public override void UnbindEvents()
        {
            base.UnbindEvents();
            Manager.onFuelDecrement -= FuelDecrement;
        }
    }
}
