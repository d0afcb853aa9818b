/*
 * Counts drag-race starts rated best as progress toward the step's target. RaceBegin subscribes
 * RaceStarting to the onStarting event of every race that is a Drag_Base, whatever its mode, and
 * each start reported as best adds one.
 */
using DB.Events;
using UnityEngine;

namespace DB.Progress.Quests.Steps.Race
{
    public class DragBestStarting : Incremental
    {
        /// <summary>
        /// Only chooses the localized name; RaceStarting never reads it, so a start that is not
        /// best does not reset progress.
        /// </summary>
        bool atRow;
        public DragBestStarting(Quest quest , int needCount, bool atRow, int skipPrice) : base(quest,  needCount, skipPrice)
        {
            className = "DragBestStarting";
            this.atRow = atRow;
            if (atRow)
                name = LanteTra.Localization.GetString("quest.step.name.bestStartingRow"); 
            else 
                name = LanteTra.Localization.GetString("quest.step.name.bestStarting"); 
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


        void RaceBegin(Race_Begin evnt)
        {
            DB.Race.Drag.Drag_Base player;
            player = evnt.race as DB.Race.Drag.Drag_Base;
            if (player != null)
            {
                player.onStarting += RaceStarting;
            }
               
        }

        void RaceStarting(DB.Physic.Car.ShiftingState state)
        {
            // Only the best state counts; a good start adds nothing here.
            if (state == DB.Physic.Car.ShiftingState.best)
                IncrementCount(1);

        }



    }
}
