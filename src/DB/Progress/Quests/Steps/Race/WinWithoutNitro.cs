/*
 * Counts won races that pass a race-type filter in which the player's engine has nitroHandicap
 * set. The constructor accepts only the any and drag_expert filters and throws for every other
 * value. RaceEnd nests three checks: the type filter, the win, and the flag read through
 * playerControllMember.physic.engine.
 */
using DB.Events;
using UnityEngine;

namespace DB.Progress.Quests.Steps.Race
{
    public class WinWithoutNitro : Incremental
    {


        /// <summary>
        /// Set once in the constructor and only read by RaceEnd.
        /// </summary>
        QuestStep.RaceTypeFilter raceFilter;

        public WinWithoutNitro(Quest quest,  int needCount,QuestStep.RaceTypeFilter raceFilter, int skipPrice) : base(quest,  needCount, skipPrice)
        {
            className = "WinWithoutNitro";
            this.raceFilter = raceFilter;
            switch (raceFilter)
            {
                case QuestStep.RaceTypeFilter.any:
                    name = LanteTra.Localization.GetFormatetString("quest.step.name.withoutNO", needCount);
                    break;
                case QuestStep.RaceTypeFilter.drag_expert:
                    name = LanteTra.Localization.GetFormatetString("quest.step.name.withoutNODrag", needCount);;
                    break;

                default: throw new System.Exception("No impelement for race type " + raceFilter);

            }
        }


        public override void BindEvents()
        {
           
            base.BindEvents();
            Manager.onRaceEnded += RaceEnd;
        }



        void RaceEnd(Race_Ending evnt)
        {
            // The chain of member reads assumes the race has a player member with physic and
            // engine present; it is evaluated only after the type and win checks pass.
            if(QuestStep.CheckRaceType(evnt.race,raceFilter))
                if (evnt.state.winner)
                    if (evnt.race.playerControllMember.physic.engine.nitroHandicap)
                        IncrementCount(1);
        }

        public override void UnbindEvents()
        {
            base.UnbindEvents();
            Manager.onRaceEnded -= RaceEnd;
        }
    }
}
