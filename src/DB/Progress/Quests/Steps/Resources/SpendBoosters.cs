/*
 * Counts boosters used toward a quest step. After BindEvents subscribes, each booster use whose
 * racer's race passes the step's race filter adds one to the Incremental count, and UnbindEvents
 * removes the handler. The public constructors choose the filter and the localized name, and both
 * go through a private constructor that sets the class name.
 */
using UnityEngine;

namespace DB.Progress.Quests.Steps.Resources
{
    /// <summary>
    /// Использовать N бустов на любую машину
    /// </summary>
    public class SpendBoosters : Incremental
    {
        private QuestStep.RaceTypeFilter raceFilter;

        #region Constructors
        private SpendBoosters(Quest quest, int needCount, QuestStep.RaceTypeFilter raceFilter, int skipPrice, bool reserv) : base (quest, needCount, skipPrice) {
            className = "SpendBooster";
            this.raceFilter = raceFilter;
        }

        public SpendBoosters(Quest quest, int needCount, int skipPrice) : this(quest,needCount, QuestStep.RaceTypeFilter.any, skipPrice, false) {
            name = LanteTra.Localization.GetString("quest.step.name.spendBoosters");
        }

        public SpendBoosters(Quest quest, int needCount, QuestStep.RaceTypeFilter raceFilter, int skipPrice) : this(quest, needCount, raceFilter, skipPrice, false) {
            // Only drag_expert gets its own localized name; other filters leave name unset by this
            // constructor.
            switch(raceFilter) {
                case QuestStep.RaceTypeFilter.drag_expert:
                    name = LanteTra.Localization.GetString("quest.step.name.spendBoosters.expert");
                break;
            }
        }

        #endregion

        public override void BindEvents() {
            base.BindEvents();
            Events.Manager.onBooster_Using += BoosterUsing;
        }

        private void BoosterUsing(Events.Booster_Using evnt) {
            // The filter is checked against the race of the member who used the booster, so
            // boosters spent in rejected races add nothing.
            if (!CheckRaceType(evnt.member.race, raceFilter)) {
                return;
            }
            IncrementCount (1);
        }

        public override void UnbindEvents ()
        {
            base.UnbindEvents();
            Events.Manager.onBooster_Using -= BoosterUsing;
        }
    }
}
