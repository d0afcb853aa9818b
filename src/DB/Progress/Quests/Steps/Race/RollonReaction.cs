/*
 * Counts won rollon-mode drag races whose rollout is at most threshold, the mirror of
 * RollonMinReaction. RaceEnded returns on a loss, on a race that is not a drag race, or on another
 * mode, then logs the rollout before the comparison.
 */
using DB.Events;
using UnityEngine;

namespace DB.Progress.Quests.Steps.Race
{
    public class RollonReaction : Incremental
    {

        public readonly float threshold;
        public RollonReaction(Quest quest,  float threshold, int needCount, int skipPrice) : base(quest,  needCount, skipPrice)
        {
            className = "RollonReaction";
            this.threshold = threshold;
            name = LanteTra.Localization.GetFormatetString("quest.step.name.maxRollout", this.threshold); ;
        }

        public override void BindEvents()
        {
            Manager.onRaceEnded += RaceEnded;
            base.BindEvents();

        }

        public override void UnbindEvents()
        {
            base.UnbindEvents();
            Manager.onRaceEnded -= RaceEnded;

        }



        void RaceEnded(Race_Ending evnt)
        {
            var drag = evnt.race as DB.Race.Drag.Drag_Base;
            if (!evnt.state.winner)
                return;
            if (drag == null)
                return;

            if (drag.mode != DB.Race.Drag.DragRaceMode.rollon)
                return;

            Debug.Log("Rololon " + evnt.state.rollout);
            // Example with threshold 0.3: rollouts of 0.3 and 0.1 count, 0.35 does not; the bound
            // is inclusive.
            if (evnt.state.rollout <= threshold)
                IncrementCount(1);

        }
    }
}
