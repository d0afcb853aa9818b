/*
 * Sets up an important quest with one TireHeating step. Its reward is a westgate, two metal and
 * one aluminium. ExpertShifting adds this quest. Finishing it splits the chain into Collector and
 * OpenChest. There is no Complite override, so the base version applies.
 */
using System;
using System.Collections.Generic;
using DB.Progress.Quests.Steps.Race;
using DB.Progress.Rewards;
// using DB.GUI.Menu.Region; (no such namespace in this version: a DB.GUI.Menu namespace would hide LanteTra.UI.Menu)

namespace DB.Progress.Quests.Region_2
{
    public class TireHeating:VisibleQuest
    {
        public override string iconName { get { return "heating"; } }

        public TireHeating() : base(QuestID.region_2_TireHeating, QuestType.important)
        {
            SetName("quest.name.region_2.tireHeating");

            // The step type is written as Steps.Race.TireHeating because the bare name TireHeating
            // resolves to this quest class.
            Steps.Race.TireHeating step = new Steps.Race.TireHeating(this, 0.85f, 12, 100);

            SetSteps(new QuestStep[] { step });

            SetReward(new ProgressReward[]
               {
                    new Resources(ResourceID.westgate,1),
                    new Resources(ResourceID.metall,2),
                    new Resources(ResourceID.aluminium,1)
               });
        }

        public override void Finish()
        {
            // Collector is added before OpenChest, and both are added after base.Finish.
            base.Finish();
            AddQuest(QuestID.region_2_Collector);
            AddQuest(QuestID.region_2_OpenChest);
        }
        public override void Init()
        {
            base.Init();
        }
        public override void BeginExecution()
        {
            GoToCitymap();
        }

        protected override void Remove()
        {
            base.Remove();
        }
    }
}
