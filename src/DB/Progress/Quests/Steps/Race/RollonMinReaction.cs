/*
 * Counts won rollon-mode drag races whose rollout is at least threshold. RaceEnded returns early
 * on a loss, a race that is not a Drag_Base, or another mode. It then logs the rollout and
 * compares it with the inclusive lower bound.
 */
using DB.Events;
using UnityEngine;

namespace DB.Progress.Quests.Steps.Race
{
    public class RollonMinReaction : Incremental
    {
        public readonly float threshold;

        public RollonMinReaction(Quest quest,  float threshold, int needCount, int skipPrice) : base(quest,  needCount, skipPrice)
        {
            className = "RollonMinReaction";
            this.threshold = threshold;
            name = LanteTra.Localization.GetFormatetString("quest.step.name.minRollout", this.threshold); ;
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
            // Example with threshold 0.5: rollouts of 0.5 and 0.7 count, 0.4 does not.
            if (evnt.state.rollout >= threshold)
                IncrementCount(1);

        }
    }
}
