/*
 * Counts resource cards won in random-activity races toward a target of 100. Race start arms a
 * flag when the race's activity is random. The first qualifying card opening counts once and
 * disarms the flag, so each race adds at most one. Leaving a race environment also disarms it, so
 * later card openings do not count.
 */
using System;
using System.Linq;
using UnityEngine;

namespace DB.Progress.Achivements.Resources
{
    public class SixthSense : Revertable
    {
        public SixthSense() : base(AchivementId.resource_sixth_sense, 100)
        {
        }
        protected override string GPS_ID => "ACHIEVEMENT_ID_SIXTH_SENSE";
        /// <summary>
        /// Set by RaceBagin for random-activity races. Cleared by the first counted card or by a
        /// transition out of a race environment.
        /// </summary>
        bool weaitingResourceOpening = false;

        public override void BindEvents()
        {
            base.BindEvents();
            if (reached)
                return;
            Events.Manager.onRaceBagin += RaceBagin;
            Events.Manager.onResource_CardOpened += CardOpened;
            Events.Manager.onEnvironmentTransition += EnvironmentTransition;
        }
        protected override void UnbindEvents()
        {
            base.UnbindEvents();
            Events.Manager.onRaceBagin -= RaceBagin;
            Events.Manager.onResource_CardOpened -= CardOpened;
            Events.Manager.onEnvironmentTransition -= EnvironmentTransition;
        }

        void CardOpened(Events.BonusCard_Opened evnt)
        {
            var rewards = evnt.reward as Rewards.CollectionItemCardReward;
            
            // A count needs all of these: the flag is armed, the card source is a race, the reward
            // is a collection-item card, and a current race with a random activity still exists.
            if (!weaitingResourceOpening)
                return;
            if (evnt.source != Cards.CardSource.race)
                return;
            if (rewards == null)
                return;
            if (DB.Race.Race.currentRace == null || !(DB.Race.Race.currentRace.activity is Activty.Activity_Random))
                return;

            IncrementCount(1);
            weaitingResourceOpening = false;

        }
        void RaceBagin(Events.Race_Begin evnt)
        {
            if (evnt.race.activity is Activty.Activity_Random)
                weaitingResourceOpening = true;
        }
        void EnvironmentTransition(Events.Environment_Transition evnt)
        {
            if (evnt.from is Environments.Race && weaitingResourceOpening)            
                weaitingResourceOpening = false;
        }
    }
}
