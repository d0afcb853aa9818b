/*
 * Counts consecutive wins in races whose activity is an Activity_Random. A win in such a race adds
 * one and a loss in one calls ResetValue. Races with any other activity leave progress untouched,
 * so they neither extend nor break the streak.
 */
using DB.Events;
using UnityEngine;

namespace DB.Progress.Quests.Steps.Race
{
    public class WinRandomAtRow : Incremental
    {

        public WinRandomAtRow(Quest quest,  int needCount, int skipPrice) : base(quest,  needCount, skipPrice)
        {
            className = "WinRandomAtRow";
            name = LanteTra.Localization.GetFormatetString("quest.step.name.winAtRow", needCount); 
        }


        public override void BindEvents()
        {
           
            base.BindEvents();
            Manager.onRaceEnded += RaceEnd;
        }



        void RaceEnd(Race_Ending evnt)
        {
           
            
            // Example: win, other-activity race, win gives 2; win, random loss, win gives 1.
            if(evnt.race.activity is DB.Activty.Activity_Random )
            {
                if(evnt.state.winner)
                 IncrementCount(1);
                else
                    ResetValue();
            }

            
        }
        public override void UnbindEvents()
        {
            base.UnbindEvents();
            Manager.onRaceEnded -= RaceEnd;
        }
    }
}
