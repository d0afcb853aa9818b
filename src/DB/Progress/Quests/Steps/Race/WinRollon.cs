/*
 * Counts won rollon-mode drag races as progress toward the step's target. RaceEnd returns early on
 * a loss, on a race that is not a Drag_Base, or on any mode other than rollon, and otherwise adds
 * one.
 */
using DB.Events;
using UnityEngine;

namespace DB.Progress.Quests.Steps.Race
{
    public class WinRollon : Incremental
    {

        public WinRollon(Quest quest,  int needCount, int skipPrice) : base(quest,  needCount, skipPrice)
        {
            className = "WinRollon";
            // needCount is formatted into the localized name, so the shown goal matches the step's
            // target.
            name = LanteTra.Localization.GetFormatetString("quest.step.name.winRollon", needCount); ;
        }


        public override void BindEvents()
        {
           
            base.BindEvents();
            Manager.onRaceEnded += RaceEnd;
        }



        void RaceEnd(Race_Ending evnt)
        {
            var drag= evnt.race as DB.Race.Drag.Drag_Base;
            if (!evnt.state.winner)
                return;
            if (drag == null)
                return;

            if (drag.mode != DB.Race.Drag.DragRaceMode.rollon)
                return;


            IncrementCount(1);
        }
        public override void UnbindEvents()
        {
            base.UnbindEvents();
            Manager.onRaceEnded -= RaceEnd;
        }
    }
}
