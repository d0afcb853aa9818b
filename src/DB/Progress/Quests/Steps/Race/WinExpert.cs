/*
 * Counts won expert-mode drag races whose activity passes a race-length filter. The constructor
 * chooses the localized name from the filter, with needCount formatted into it. RaceEnd checks the
 * win, the drag type, the expert mode, and finally QuestStep.CheckRaceLength on the race's
 * activity, returning at the first failure.
 */
using DB.Events;
using UnityEngine;

namespace DB.Progress.Quests.Steps.Race
{
    public class WinExpert : Incremental
    {
        /// <summary>
        /// Kept for RaceEnd, which passes it unchanged to CheckRaceLength.
        /// </summary>
        QuestStep.RaceLengthFilter lengthFilter;

        public WinExpert(Quest quest,QuestStep.RaceLengthFilter lengthFilter,int needCount, int skipPrice) : base(quest,needCount, skipPrice)
        {
            className = "WinExpert";
            this.lengthFilter = lengthFilter;
            switch (lengthFilter)
            {
                case QuestStep.RaceLengthFilter.any:
                // The default shares the any branch, so every unlisted filter value gets the any
                // name, while RaceEnd still checks the real value.
                default:
                    name = LanteTra.Localization.GetFormatetString("quest.step.name.winExpert.any", needCount);;
                    break;
                case QuestStep.RaceLengthFilter.half:
                    name = LanteTra.Localization.GetFormatetString("quest.step.name.winExpert.half", needCount);;
                    break;

            }
            
        }


        public override void BindEvents()
        {
           
            base.BindEvents();
            Manager.onRaceEnded += RaceEnd;
        }



        void RaceEnd(Race_Ending evnt)
        {
            var drag= evnt.race as DB.Race.Drag.Drag_Base;
            if (!evnt.state.winner)
                return;
            if (drag == null)
                return;

            if (drag.mode != DB.Race.Drag.DragRaceMode.expert)
                return;
            if(!QuestStep.CheckRaceLength(evnt.race.activity,lengthFilter))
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
