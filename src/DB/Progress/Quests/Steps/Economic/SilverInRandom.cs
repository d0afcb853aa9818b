/*
 * Counts silver earned in races whose activity is Activity_Random. It takes two sources: the race
 * reward event's silver amount, and Money rewards from bonus cards opened with CardSource.race.
 * Both handlers stop counting once the step is complited.
 */
using LanteTra;
using DB.Events;
using LanteTra.Common;
using DB.Race;
using DB.Activty;
using DB.Cards;
using DB.Progress.Rewards;
using UnityEngine;

namespace DB.Progress.Quests.Steps.Economic
{
    public class SilverInRandom : Incremental
    {
        public SilverInRandom(Quest quest, int needCount,int skipPrice) : base(quest, needCount,skipPrice)
        {
            className = "SilverInRandom";
            name = Localization.GetString("quest.step.name.farmSilverRandom");
        }
        public override void BindEvents()
        {
            base.BindEvents();
            Manager.onRaceRewardApplayed += RaceRewardApplayed;
            Manager.onResource_CardOpened += CardOpened;
        }

        void CardOpened(BonusCard_Opened evnt)
        {
            if (complited)
            {
                return;
            }
            if (evnt.source == CardSource.race)
            {
                // The card event is checked only for its source, so the activity is read from the
                // static Race.currentRace. A reward that is not Money, or no current race, adds
                // nothing.
                Money silver = evnt.reward as Money;
                DB.Race.Race race = DB.Race.Race.currentRace;
                if (silver != null && race != null)
                {
                    if (race.activity is Activity_Random)
                    {
                        IncrementCount(silver.count);
                    }
                }
            }
        }

        void RaceRewardApplayed(Race_RewardApplay evnt)
        {
            if (complited)
            {
                return;
            }
            // Rewards from races with any other activity type are not counted.
            if (evnt.race.activity is Activity_Random)
            {
                IncrementCount(evnt.silver);
            }
        }
        public override void UnbindEvents()
        {
            base.UnbindEvents();
            Manager.onRaceRewardApplayed -= RaceRewardApplayed;
            Manager.onResource_CardOpened -= CardOpened;
        }
    }
}
