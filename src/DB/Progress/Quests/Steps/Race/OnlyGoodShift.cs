/*
 * Counts won expert drag races in which every gear shift was rated good. The constructor accepts
 * only the drag_expert filter and throws for all others. RaceBegin clears conditionPerformed, then
 * for a drag race that passes the filter subscribes Shifting and sets the flag. Any shift rated
 * other than good, best included, clears the flag, and RaceEnded adds one for a won drag race with
 * the flag still set.
 */
using DB.Events;
using UnityEngine;

namespace DB.Progress.Quests.Steps.Race
{
    public class OnlyGoodShift : Incremental
    {
        public readonly QuestStep.RaceTypeFilter raceFilter;
        public OnlyGoodShift(Quest quest, int needCount,QuestStep.RaceTypeFilter raceFilter, int skipPrice) : base(quest, needCount, skipPrice)
        {
            className = "OnlyGoodShift";
            this.raceFilter = raceFilter;
            switch (raceFilter)
            {
                case QuestStep.RaceTypeFilter.drag_expert:
                    name = LanteTra.Localization.GetString("quest.step.name.onlyGoodShiftExpert");

                    break;
                default: throw new System.Exception("Not implement race type " + raceFilter);
            }
           
        }

        /// <summary>
        /// Stays false for races that fail the filter, so their wins never count; a qualifying race
        /// with no shift reports keeps it true.
        /// </summary>
        bool conditionPerformed;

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


        void RaceBegin(Race_Begin evnt)
        {

            // Cleared before the type checks so that a non-drag race, or one the filter rejects,
            // cannot inherit true from an earlier race.
            conditionPerformed = false;
            var player = evnt.race as DB.Race.Drag.Drag_Base;
            if (player != null)
            {
                if (!QuestStep.CheckRaceType(player, raceFilter))
                    return;
                player.onShifting += Shifting;
                conditionPerformed = true;
            }
                

        }

        void Shifting(DB.Physic.Car.ShiftingState state)
        {
            // Exact inequality with good, so even a best shift ends the condition for this race.
            if (state != DB.Physic.Car.ShiftingState.good)
                conditionPerformed = false;

        }

        void RaceEnded(Race_Ending evnt)
        {
            var player = evnt.race as DB.Race.Drag.Drag_Base;
            if (player != null)
            {
                if(evnt.state.winner&&conditionPerformed)
                    IncrementCount(1);
            }
               
        }


    }
}
