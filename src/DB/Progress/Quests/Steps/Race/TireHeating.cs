/*
 * Counts drag races whose tire-heating result reaches a threshold fraction. At each drag race
 * start, a lambda is attached to that race's heating callback. Each callback value at or above
 * threshold adds one to the Incremental count. Races that are not drag races are ignored.
 */
using DB.Events;
using DB.Race;
using DB.Race.Drag;
using LanteTra;
using LanteTra.Common;
using UnityEngine;

namespace DB.Progress.Quests.Steps.Race
{
    public class TireHeating : Incremental
    {
        private float threshold;
        public TireHeating(Quest quest, float threshold, int needCount,int skipPrice) : base(quest, needCount,skipPrice)
        {
            className = "TireHeating";
            this.threshold = threshold;
            // The name shows threshold as a rounded percentage: for example, 0.8 gives (int)(80 +
            // 0.5) = 80.
            name = Localization.GetFormatetString("quest.step.name.tireHeat", (int)(this.threshold * 100 + 0.5f));
        }
        public override void BindEvents()
        {
            Manager.onRaceBagin += RaceBegin;
            base.BindEvents();
        }

        
        void RaceBegin(Race_Begin evnt)
        {
            if(evnt.race is Drag_Base dragRace)
            {
                // The lambda captures this step, so its threshold and count are used for every
                // heating result the race reports.
                dragRace.onHeatingComplited += (progress) =>
                {
                    if(progress>=threshold)
                    {
                        Debug.Log("ПРогерв отличный!");
                        IncrementCount(1);
                    }
                };
            }
        }
        public override void UnbindEvents()
        {
            base.UnbindEvents();
            Manager.onRaceBagin -= RaceBegin;
        }
    }
}
