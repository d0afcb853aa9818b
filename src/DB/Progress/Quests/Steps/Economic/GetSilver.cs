/*
 * Counts gold the player spends. Gold changes from PlayerState with a negative delta add their
 * size to the Incremental count. Gold gains and other resources are ignored.
 */
using LanteTra;
using System;
using DB.Events;
using LanteTra.Common;
using DB.UI;
// using DB.Quests; (no such namespace in this version: a DB.Quests namespace would hide DB.Progress.Quests for `Quests.X`)
using DB.Progress.Rewards;

namespace DB.Progress.Quests.Steps.Economic
{
    public class GetSilver : Incremental
    {
        public GetSilver(Quest quest, int needCount, int skipPrice) : base(quest, needCount,skipPrice)
        {
            className = "SpendGold";
            name = Localization.GetFormatetString("quest.step.name.spendGold", needCount);
        }
        public override void BindEvents()
        {
            base.BindEvents();
            PlayerState.onStateChange += StateChanged;
        }
        void StateChanged(PlayerState.State state, int delta)
        {
            if (state == PlayerState.State.gold && delta < 0)
            {
                // delta is negative here, so negating it adds a positive amount. Spending 30 gold
                // arrives as -30 and adds 30.
                IncrementCount(-delta);
            }
        }
        public override void UnbindEvents()
        {
            base.UnbindEvents();
            PlayerState.onStateChange -= StateChanged;
        }
    }
}
