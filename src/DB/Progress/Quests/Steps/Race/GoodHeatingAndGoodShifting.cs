/*
 * Counts drag races the player wins with tire heating of at least 0.75 and no shift rated below
 * good. RaceBegin resets two per-race flags and hooks the drag race's heating and shifting
 * callbacks, which update the flags during the race. RaceEnded reads the flags to decide whether
 * to add one.
 */
using DB.Events;
using DB.Physic.Car;
using DB.Race;
using DB.Race.Drag;
using LanteTra;
using LanteTra.Common;

namespace DB.Progress.Quests.Steps.Race
{
    public class GoodHeatingAndGoodShifting : Incremental
    {
        /// <summary>
        /// Set by any heating result of 0.75 or more during the current drag race.
        /// </summary>
        bool bestHeating;
        /// <summary>
        /// Starts true at each drag race and is cleared by the first shift whose state is not good.
        /// </summary>
        bool onlyGoodShift;
        public GoodHeatingAndGoodShifting(Quest quest, int needCount,int skipPrice) : base(quest, needCount,skipPrice)
        {
            className = "GoodHeatingAndGoodShifting";
            name = Localization.GetString("quest.step.name.heatAndGoodShifting");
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

        void RaceBegin(Race_Begin evnt)
        {
            if (evnt.race is Drag_Base dragRace)
            {
                bestHeating = false;
                onlyGoodShift = true;
                dragRace.onHeatingComplited += DragRace_onHeatingComplited;
                dragRace.onShifting += Shifting;
            }
        }

        void Shifting(ShiftingState state)
        {
            if (state != ShiftingState.good)
            {
                onlyGoodShift = false;
            }
        }

        void DragRace_onHeatingComplited(float heatProgress)
        {
            if (heatProgress >= 0.75f)
            {
                bestHeating = true;
            }
        }

        void RaceEnded(Race_Ending evnt)
        {
            if (evnt.race is Drag_Base dragRace)
            {
                // A loss, heating below 0.75, or a single non-good shift leaves the count
                // unchanged.
                if (evnt.state.winner && bestHeating && onlyGoodShift)
                {
                    IncrementCount(1);
                }
            }
        }
    }
}
