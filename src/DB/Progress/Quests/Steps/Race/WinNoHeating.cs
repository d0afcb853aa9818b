/*
 * Counts races the player wins while their own member's heating state is at or below a threshold,
 * checked once at each race-end event. Unlike the other heating steps, it has no drag-race check.
 */
using DB.Events;
using LanteTra;
using LanteTra.Common;

namespace DB.Progress.Quests.Steps.Race
{
    public class WinNoHeating : Incremental
    {
        private float threshold;

        public WinNoHeating(Quest quest, float threshold, int needCount, int skipPrice) : base(quest, needCount, skipPrice)
        {
            this.threshold = threshold;
            className = "WinNoHeating";
            name = Localization.GetFormatetString("quest.step.name.winNoHeat", (int)(this.threshold * 100 + 0.5f));
        }
        public override void BindEvents()
        {
            base.BindEvents();
            Manager.onRaceEnded += RaceEnd;
        }

        void RaceEnd(Race_Ending evnt)
        {
            // For example, with threshold 0.2, a win ending at heating 0.1 counts, but a win at
            // 0.3 does not.
            if (evnt.state.winner && evnt.race.playerControllMember.progress.heatingState <= threshold)
            {
                IncrementCount(1);
            }
        }
        public override void UnbindEvents()
        {
            base.UnbindEvents();
            Manager.onRaceEnded -= RaceEnd;
        }
    }
}
