/*
 * Counts won races whose activity is an Activity_Random, for any race type and mode. RaceEnd first
 * checks the win and then tests the activity type.
 */
using DB.Events;
using UnityEngine;

namespace DB.Progress.Quests.Steps.Race
{
    public class WinRandom : Incremental
    {

        public WinRandom(Quest quest,  int needCount, int skipPrice) : base(quest,  needCount, skipPrice)
        {
            className = "WinRandom";
            name = LanteTra.Localization.GetFormatetString("quest.step.name.winRandom", needCount); 
        }


        public override void BindEvents()
        {
           
            base.BindEvents();
            Manager.onRaceEnded += RaceEnd;
        }



        void RaceEnd(Race_Ending evnt)
        {
           
                if (!evnt.state.winner)
                    return;
            // The is test is false for a null activity, so a race with no activity adds nothing.
            if(evnt.race.activity is DB.Activty.Activity_Random )
                IncrementCount(1);

            
        }
        public override void UnbindEvents()
        {
            base.UnbindEvents();
            Manager.onRaceEnded -= RaceEnd;
        }
    }
}
