/*
 * Counts won races whose ending state records zero best shifts and zero good shifts. The
 * constructor supports only the any filter and throws NotSupportedException otherwise. RaceEnd
 * never reads raceFilter, so the race type is not checked.
 */
using DB.Events;
using UnityEngine;

namespace DB.Progress.Quests.Steps.Race
{
    public class WithoutShifting : Incremental
    {


        public readonly QuestStep.RaceTypeFilter raceFilter;
        public WithoutShifting(Quest quest, int needCount, QuestStep.RaceTypeFilter raceFilter, int skipPrice) : base(quest,  needCount, skipPrice)
        {
            className = "WithoutShifting";
            this.raceFilter = raceFilter;
            switch(raceFilter)
            {
                case QuestStep.RaceTypeFilter.any:
                    name =   LanteTra.Localization.GetString("quest.step.name.winWithoutShifting");
                    break;
                default: throw new System.NotSupportedException();
            }

        }

        public override void BindEvents()
        {
           
            base.BindEvents();
            Manager.onRaceEnded += RaceEnd;
        }

       void RaceEnd(Race_Ending evnt)
        {
            // Example: shiftingBest 0 with shiftingGood 1 fails, and both 0 counts; no other shift
            // counter is read.
            if (evnt.state.winner)
                if ((evnt.state.shiftingBest == 0)&&(evnt.state.shiftingGood==0))
                    IncrementCount(1);
        }

        public override void UnbindEvents()
        {
            base.UnbindEvents();

            Manager.onRaceEnded -= RaceEnd;
        }

      

    }
}
