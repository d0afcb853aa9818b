/*
 * Counts silver the player gains from any source. Each positive silver change from PlayerState
 * adds its delta to the Incremental count.
 */
using DB.Events;
using LanteTra;
using LanteTra.Common;
using System;

namespace DB.Progress.Quests.Steps.Economic
{
    public class FarmSilver : Incremental
    {
        public FarmSilver(Quest quest, int needCount, int skipPrice) : base(quest, needCount, skipPrice)
        {
            className = "FarmSilver";
            name = Localization.GetFormatetString("quest.step.name.farmSilverAnySource",needCount);
        }
        public override void BindEvents()
        {
            base.BindEvents();
            PlayerState.onStateChange += StateChanged;
        }
        void StateChanged(PlayerState.State state, int delta)
        {
            // Decreases and changes to other resources are ignored. For example, a +120 silver
            // change adds 120, while a -50 change adds nothing.
            if (state == PlayerState.State.silver && delta > 0)
            {
                IncrementCount(delta);
            }
        }
        public override void UnbindEvents()
        {
            base.UnbindEvents();
            PlayerState.onStateChange -= StateChanged;
        }
    }
}
