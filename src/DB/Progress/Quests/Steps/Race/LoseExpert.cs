/*
 * Counts lost expert-mode drag races as progress toward the step's target. RaceEnd returns on a
 * win, on a race that is not a Drag_Base, or on another mode, and otherwise adds one.
 */
using DB.Events;
using UnityEngine;

namespace DB.Progress.Quests.Steps.Race
{
    public class LoseExpert : Incremental
    {

        public LoseExpert(Quest quest, int needCount, int skipPrice) : base(quest, needCount, skipPrice)
        {
            className = "LoseExpert";
            // needCount itself is formatted into the localized name, so the displayed number
            // follows the step's target.
            name = LanteTra.Localization.GetFormatetString("quest.step.name.loseExpert", needCount); ;

        }


        public override void BindEvents()
        {

            // Unlike several sibling steps, the base binding runs before this step subscribes its
            // own handler.
            base.BindEvents();
            Manager.onRaceEnded += RaceEnd;
        }



        void RaceEnd(Race_Ending evnt)
        {
            var drag = evnt.race as DB.Race.Drag.Drag_Base;
            if (evnt.state.winner)
                return;
            if (drag == null)
                return;

            if (drag.mode != DB.Race.Drag.DragRaceMode.expert)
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
