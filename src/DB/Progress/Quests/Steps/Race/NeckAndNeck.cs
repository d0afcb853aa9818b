/*
 * Counts won drag races in which the player finished within threshold of the opponent. The
 * opponent is one other member, picked by index: index 1 when the player is at index 0, otherwise
 * index 0. The time gap is the opponent's raceTime minus the player's raceTime.
 */
using DB.Events;
using UnityEngine;

namespace DB.Progress.Quests.Steps.Race
{
    public class NeckAndNeck : Incremental
    {
        public readonly float threshold;
        public NeckAndNeck(Quest quest,  float threshold, int needCount, int skipPrice) : base(quest,  needCount, skipPrice)
        {
            className = "NeckAndNeck";
            this.threshold = threshold;
            name = LanteTra.Localization.GetFormatetString("quest.step.name.neckAndNeck", this.threshold); ;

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
            var drag= evnt.race as DB.Race.Drag.Drag_Base;
            if (!evnt.state.winner)
                return;

            
            if (drag == null)
                return;



            var members = evnt.race.members;

            DB.Race.RaceMember player = evnt.race.playerControllMember;
            // Assumes members holds an entry at the picked index; an empty slot is handled on the
            // next line, but a shorter list is not.
            DB.Race.RaceMember enemy = members[evnt.race.playerControllMember.index == 0 ? 1 : 0];
            if (enemy == null)
                return;

            // Example: opponent 10.3 and player 10.1 give a delta of 0.2, so a threshold of 0.25
            // counts and 0.15 does not. A negative delta always passes.
            var deltaTime =enemy.progress.raceTime - player.progress.raceTime;
            if (deltaTime<=threshold)
                IncrementCount(1);
        }
    }
}
