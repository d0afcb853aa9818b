/*
 * Counts drag races whose start and every gear shift were rated best. RaceBegin sets perfectRace
 * to true and hooks the start and shift events. Any rating other than best clears the flag, and
 * RaceEnded adds one for a drag race whose flag survived. Winning is not required, and since the
 * flag starts true, a drag race that reports no start or shift still counts.
 */
using DB.Events;
using UnityEngine;

namespace DB.Progress.Quests.Steps.Race
{
    public class DragPerfectRace : Incremental
    {

        public DragPerfectRace(Quest quest, int needCount, int skipPrice) : base(quest,  needCount, skipPrice)
        {
            className = "DragPerfectRace";
            name = LanteTra.Localization.GetString("quest.step.name.perfectRace");


        }


        public override void BindEvents()
        {
            Manager.onRaceBagin += RaceBegin;
            Manager.onRaceEnded += RaceEnded;
            base.BindEvents();
        }
        public override void UnbindEvents()
        {
            base.UnbindEvents();

            Manager.onRaceBagin -= RaceBegin;
            Manager.onRaceEnded -= RaceEnded;
        }


        /// <summary>
        /// Per-race flag shared by all handlers; only RaceBegin sets it back to true, so it must
        /// run before the start and shift reports of the same race.
        /// </summary>
        bool perfectRace;
        void RaceBegin(Race_Begin evnt)
        {
            DB.Race.Drag.Drag_Base player;
            player = evnt.race as DB.Race.Drag.Drag_Base;
            if (player != null)
            {
                player.onStarting += RaceStarting;
                player.onShifting += Shifting;
                perfectRace = true;
            }

        }

        private void Shifting(DB.Physic.Car.ShiftingState state)
        {
            if (state != DB.Physic.Car.ShiftingState.best)
                perfectRace = false;
        }

        void RaceStarting(DB.Physic.Car.ShiftingState state)
        {
            if (state != DB.Physic.Car.ShiftingState.best)
                perfectRace = false;
        }

        /// <summary>
        /// Reads the flag left by the last drag race begin; non-drag race ends are ignored.
        /// </summary>
        void RaceEnded(Race_Ending evnt)
        {
            var race = evnt.race as DB.Race.Drag.Drag_Base;
            if (race != null)
            {
                if (perfectRace)
                    IncrementCount(1);

            }


        }
    }
}
