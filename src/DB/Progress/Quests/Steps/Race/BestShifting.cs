/*
 * Counts drag-race gear shifts rated best as progress toward the step's target, limited to races
 * that pass a race-type filter. When a race begins, RaceBegin stores any drag race in targetRace.
 * If that race passes the filter, RaceBegin subscribes PlayerShifting to its shifting event, and
 * each best shift then adds one. When inRow is set, a shift with any other rating resets the
 * progress. RaceEnded clears targetRace when the stored race ends.
 */
using DB.Events;
using UnityEngine;

namespace DB.Progress.Quests.Steps.Race
{
    public class BestShifting : Incremental
    {

        /// <summary>
        /// When true, one shift not rated best wipes the progress, so the best shifts must come in
        /// an unbroken run; only the any filter has a separate row name.
        /// </summary>
        public readonly bool inRow;
        public readonly QuestStep.RaceTypeFilter raceFilter;

        public BestShifting(Quest quest, int needCount, QuestStep.RaceTypeFilter raceFilter, bool inRow, int skipPrice) : base(quest, needCount, skipPrice)
        {
            className = "BestShifting";
            this.inRow = inRow;
            this.raceFilter = raceFilter;
            // Picks the localized step name from the filter; a filter value with no case here
            // leaves name unassigned by this constructor.
            switch(raceFilter)
            {
                case QuestStep.RaceTypeFilter.any:
                    name = inRow ?
                      LanteTra.Localization.GetString("quest.step.name.bestShiftingRow") :
                     LanteTra.Localization.GetString("quest.step.name.bestShifting");
                    ;
                    break;
                case QuestStep.RaceTypeFilter.drag_expert:
                    name = LanteTra.Localization.GetString("quest.step.name.bestShiftingExpert");;
                    break;
                case QuestStep.RaceTypeFilter.drag_rollon:
                    name = LanteTra.Localization.GetString("quest.step.name.bestShiftingRollon");;
                    break;
                case QuestStep.RaceTypeFilter.tournament:
                    name = LanteTra.Localization.GetString("quest.step.name.bestShiftingTournament");;
                    break;
            }
            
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
                // targetRace is set before the filter check, so it also holds drag races that fail
                // the filter and will never report shifts to this step.
                targetRace = player;
                if (!QuestStep.CheckRaceType(targetRace, raceFilter))
                    return;
                
                player.onShifting += PlayerShifting;
            }
               
        }

        void PlayerShifting(DB.Physic.Car.ShiftingState state)
        {
            // Example with inRow set: best, best, good gives 1, 2, then a reset; without inRow the
            // good shift is ignored and progress stays at 2.
            if (state == DB.Physic.Car.ShiftingState.best)
                IncrementCount(1);
            else
            if (inRow)
                ResetValue();

        }



    }
}
