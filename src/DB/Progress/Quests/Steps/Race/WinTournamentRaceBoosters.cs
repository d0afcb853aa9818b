/*
 * Counts won tournament drag races in which the player had at least one booster. The checks run in
 * the same order as in WinTournamentRace: win, Drag_Base, and TournamentActivity. A booster check
 * then follows.
 */
using DB.Events;
using UnityEngine;

namespace DB.Progress.Quests.Steps.Race
{
    public class WinTournamentRaceBoosters : Incremental
    {

        public WinTournamentRaceBoosters(Quest quest,  int needCount, int skipPrice) : base(quest,  needCount, skipPrice)
        {
            className = "WinTournamentRaceBoosters";
            name = LanteTra.Localization.GetString("quest.step.name.winTournamentRaceWithBoosters");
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
            // Needs a non-null boosters array with slot 0 or slot 1 filled; both indexes are read,
            // so the array must hold at least two entries. Later slots are not checked.
            if ((drag.boosters == null) || (drag.boosters[0] == null && drag.boosters[1] == null))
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
