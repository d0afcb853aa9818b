/*
 * Sets up an important quest with one DragPerfectRace step. Its reward is 7500 money, 10 gold and
 * five metal. HalfmileExpert adds this quest. The name key is quest.name.region_2.master, not a
 * key built from the class name. Finish adds no follow-up.
 */
using System;
using System.Collections.Generic;
using DB.Progress.Quests.Steps.Race;
using DB.Progress.Rewards;
// using DB.GUI.Menu.Region; (no such namespace in this version: a DB.GUI.Menu namespace would hide LanteTra.UI.Menu)

namespace DB.Progress.Quests.Region_2
{
    public class PerfectRace:VisibleQuest
    {
        public override string iconName { get { return "race"; } }

        public PerfectRace():base(QuestID.region_2_PerfectRace,QuestType.important)
        {
            SetName("quest.name.region_2.master");

            SetSteps(new QuestStep[] { new DragPerfectRace(this, 5, 120) });

            SetReward(new ProgressReward[]
               {
                    new Money(7500),
                    new Gold(10),
                    new Resources(ResourceID.metall,5)
               });
        }

        public override void BeginExecution()
        {
            GoToCitymap();
        }
        /// <summary>
        /// Complite, Finish, Init and Remove only forward to the base class.
        /// </summary>
        public override void Complite()
        {
            base.Complite();
        }
        public override void Finish()
        {
            base.Finish();
        }

        public override void Init()
        {
            base.Init();
        }

        protected override void Remove()
        {
            base.Remove();
        }
    }
}
