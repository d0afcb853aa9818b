/*
 * Counts drag races in which the heating finished at 0.99 progress or more and the start was then
 * rated best. RaceBegin clears bestHeating and subscribes both handlers on the race. The heating
 * handler must fire before the start for that start to count, because RaceStarting only reads the
 * flag that the heating handler sets.
 */
using DB.Events;
using UnityEngine;

namespace DB.Progress.Quests.Steps.Race
{
    public class DragBestStartingAndHeating : Incremental
    {
         
        public DragBestStartingAndHeating(Quest quest, int needCount, int skipPrice) : base(quest, needCount, skipPrice)
        {
            className = "DragBestStartingAndHeating";
          
            name = LanteTra.Localization.GetString("quest.step.name.heatAndStart"); 

        }


        public override void BindEvents()
        {
            Manager.onRaceBagin += RaceBegin;

            base.BindEvents();
        }
        public override void UnbindEvents()
        {
            base.UnbindEvents();

            Manager.onRaceBagin -= RaceBegin;
        }

        /// <summary>
        /// Per-race flag shared by the two handlers; it is cleared at each drag race begin, so a
        /// good heat never carries over into the next race.
        /// </summary>
        bool bestHeating;
        void RaceBegin(Race_Begin evnt)
        {
            DB.Race.Drag.Drag_Base player;
            player = evnt.race as DB.Race.Drag.Drag_Base;
            if (player != null)
            {
                bestHeating = false;
                player.onStarting += RaceStarting;
                player.onHeatingComplited += DragRace_onHeatingComplited;
            }

        }

        private void DragRace_onHeatingComplited(float heatProgress)
        {
            // Example: 0.995 sets the flag and 0.98 leaves it as it was; a later lower value never
            // clears a flag already set.
            if (heatProgress >= 0.99f)
                bestHeating = true;
        }

        void RaceStarting(DB.Physic.Car.ShiftingState state)
        {
            if (state == DB.Physic.Car.ShiftingState.best)
                if (bestHeating)
                    IncrementCount(1);

        }



    }
}
