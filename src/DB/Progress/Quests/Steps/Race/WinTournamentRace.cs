/*
 * Counts won drag races whose activity is a TournamentActivity. RaceEnd checks the win first, then
 * the Drag_Base cast, then the activity type, and returns at the first failure. The as cast yields
 * null for a null activity as well as for other activity types.
 */
using DB.Events;
using UnityEngine;

namespace DB.Progress.Quests.Steps.Race
{
    public class WinTournamentRace : Incremental
    {

        public WinTournamentRace(Quest quest,  int needCount, int skipPrice) : base(quest,  needCount, skipPrice)
        {
            className = "WinTournamentRace";
            // Unlike the other win steps, the name is a plain string with no count formatted in.
            name = LanteTra.Localization.GetString("quest.step.name.winTournamentRace");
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
            var drag = evnt.race as DB.Race.Drag.Drag_Base;
            if (drag == null)
                return;

            if (drag.activity as DB.Activty.Events.TournamentActivity == null)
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
