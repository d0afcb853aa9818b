/*
 * Counts race wins toward a target of 100. It subscribes to race-end events only while unreached,
 * and adds one for each ended race whose state marks a win.
 */
using System;
using UnityEngine;

namespace DB.Progress.Achivements.Race
{
    public class Winner : Incremental
    {
        public Winner() : base(AchivementId.race_winner, 100)
        {
        }

        protected override string GPS_ID => "ACHIEVEMENT_ID_WINNER";

        public override void BindEvents()
        {
            base.BindEvents();
            if (reached)
                return;
            Events.Manager.onRaceEnded += RaceEnded;
        }
        protected override void UnbindEvents()
        {
            base.UnbindEvents();
            Events.Manager.onRaceEnded -= RaceEnded;
        }
        void RaceEnded(Events.Race_Ending evnt)
        {
            if(evnt.state.winner)
                IncrementCount(1);
        }
    }
}
