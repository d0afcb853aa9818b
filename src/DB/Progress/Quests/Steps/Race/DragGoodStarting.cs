/*
 * Counts drag-race starts rated good as progress toward the step's target. RaceBegin subscribes
 * RaceStarting to the onStarting event of any Drag_Base race. The check is an exact equality, so a
 * start rated best adds nothing.
 */
using DB.Events;
using UnityEngine;

namespace DB.Progress.Quests.Steps.Race
{
    public class DragGoodStarting : Incremental
    {

        public DragGoodStarting(Quest quest, int needCount, int skipPrice) : base(quest,  needCount, skipPrice)
        {
            className = "DragGoodStarting";
            name = LanteTra.Localization.GetString("quest.step.name.goodStarting");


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
            // Races that are not Drag_Base get no subscription and cannot add progress.
            if (player != null)
            {
                player.onStarting += RaceStarting;
            }

        }

        void RaceStarting(DB.Physic.Car.ShiftingState state)
        {
            if (state == DB.Physic.Car.ShiftingState.good)
                IncrementCount(1);


        }



    }
}
