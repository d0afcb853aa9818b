/*
 * Counts won expert-mode drag races whose reaction time is at most threshold. RaceEnded returns
 * early, in order, on a loss, on a race that is not a Drag_Base, and on any mode other than
 * expert.
 */
using DB.Events;
using UnityEngine;

namespace DB.Progress.Quests.Steps.Race
{
    public class ExpertRection : Incremental
    {

        public readonly float threshold;

        public ExpertRection(Quest quest, float threshold, int needCount, int skipPrice) : base(quest, needCount, skipPrice)
        {
            className = "ExpertRection";
            this.threshold = threshold;
            // The threshold is formatted into the localized step name so it can be shown to the
            // player.
            name = LanteTra.Localization.GetFormatetString("quest.step.name.maxExpertReaction", this.threshold); ;
        }

        public override void BindEvents()
        {
            Manager.onRaceEnded += RaceEnded;
            base.BindEvents();

        }

        public override void UnbindEvents()
        {
            base.UnbindEvents();
            Manager.onRaceEnded -= RaceEnded;

        }



        void RaceEnded(Race_Ending evnt)
        {
            var drag = evnt.race as DB.Race.Drag.Drag_Base;
            if (!evnt.state.winner)
                return;
            if (drag == null)
                return;

            if (drag.mode != DB.Race.Drag.DragRaceMode.expert)
                return;


            // Example with threshold 0.2: reactions of 0.15 and 0.2 each add one, while 0.25 adds
            // nothing.
            if (evnt.state.reaction <= threshold)
                IncrementCount(1);

        }
    }
}
