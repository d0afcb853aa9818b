/*
 * Counts won races with no best shift and a startingTier other than 2, both read from the ending
 * race state. Unlike WithoutShifting, good shifts are allowed, and there is no race-type
 * restriction.
 */
using DB.Events;
using UnityEngine;

namespace DB.Progress.Quests.Steps.Race
{
    public class WithoutShiftingAndStarting : Incremental
    {



        public WithoutShiftingAndStarting(Quest quest, int needCount, int skipPrice) : base(quest,  needCount, skipPrice)
        {
            className = "WithoutShiftingAndStarting";
          
            name =   LanteTra.Localization.GetString("quest.step.name.winWithoutShiftingAndStarting");


        }

        public override void BindEvents()
        {
           
            base.BindEvents();
            Manager.onRaceEnded += RaceEnd;
        }

       void RaceEnd(Race_Ending evnt)
        {
            // Example: shiftingBest 0 with startingTier 1 counts; startingTier 2, or any best
            // shift, adds nothing.
            if (evnt.state.winner)
                if ((evnt.state.shiftingBest == 0) && (evnt.state.startingTier != 2))
                    IncrementCount(1);
        }

        public override void UnbindEvents()
        {
            base.UnbindEvents();

            Manager.onRaceEnded -= RaceEnd;
        }


    }
}
