/*
 * Counts drag-race gear shifts rated good as progress toward the step's target, in any drag race
 * and with no type filter. RaceBegin stores the race in targetRace and subscribes PlayerShifting
 * to its shift event. RaceEnded clears targetRace when the stored race ends, and no other shown
 * method reads that field.
 */
using DB.Events;
using UnityEngine;

namespace DB.Progress.Quests.Steps.Race
{
    public class GoodShifting : Incremental
    {

        public GoodShifting(Quest quest,  int needCount, int skipPrice) : base(quest,  needCount, skipPrice)
        {
            className = "GoodShifting";
            name = LanteTra.Localization.GetString("quest.step.name.goodShifting");

        }


        public override void BindEvents()
        {
            Manager.onRaceBagin += RaceBegin;
            Manager.onRaceEnded -= RaceEnded;
            base.BindEvents();
        }
        public override void UnbindEvents()
        {
            base.UnbindEvents();

            Manager.onRaceBagin -= RaceBegin;
            Manager.onRaceEnded -= RaceEnded;
        }

        DB.Race.Race targetRace;
        void RaceEnded(Race_Ending evnt)
        {
            if (evnt.race == targetRace)
                targetRace = null;
        }


        void RaceBegin(Race_Begin evnt)
        {
            DB.Race.Drag.Drag_Base player;
            player = evnt.race as DB.Race.Drag.Drag_Base;
            if (player != null)
            {
                    targetRace = player;
                    player.onShifting += PlayerShifting;
            }
               
        }

        void PlayerShifting(DB.Physic.Car.ShiftingState state)
        {
            // Exact equality: shifts rated best are not counted, and no rating resets progress.
            if (state == DB.Physic.Car.ShiftingState.good)
                IncrementCount(1);
        }



    }
}
