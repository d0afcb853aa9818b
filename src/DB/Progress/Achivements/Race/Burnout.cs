/*
 * Counts drag races whose tire heating completes above 75 percent, reaching the achievement at 50.
 * It listens for race start only while unreached. For each drag race it then subscribes to that
 * race's heating-complete callback.
 */
using System;
using UnityEngine;

namespace DB.Progress.Achivements.Race
{
    public class Burnout : Incremental
    {
        public Burnout() : base(AchivementId.race_burnout, 50)
        {
        }

        protected override string GPS_ID => "ACHIEVEMENT_ID_BURNOUT";

        public override void BindEvents()
        {
            base.BindEvents();
            if (reached)
                return;
            Events.Manager.onRaceBagin += RaceBegin;
        }
        protected override void UnbindEvents()
        {
            base.UnbindEvents();
            Events.Manager.onRaceBagin -= RaceBegin;
        }
        void RaceBegin(Events.Race_Begin evnt)
        {
            var raceDrag = evnt.race as DB.Race.Drag.Drag_Base;
            if(raceDrag != null)
            {
                raceDrag.onHeatingComplited += TireHeatingComplited;
            }
        }
        
        void TireHeatingComplited(float progress)
        {
            // A progress of exactly 0.75 does not count.
            if(progress > 0.75f)
                IncrementCount(1);
        }
    }
}
