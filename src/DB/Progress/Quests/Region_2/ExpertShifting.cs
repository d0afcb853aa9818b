/*
 * Sets up an optional quest with one BestShifting step, limited to drag_expert races. Its reward
 * is a solenoid, 4500 money and a lubricate. Finishing it adds the TireHeating quest, which
 * continues the region 2 chain that starts at WinAtRow.
 */
using System;
using System.Collections.Generic;
using DB.Progress.Quests.Steps.Race;
using DB.Progress.Rewards;
using DB.GUI.Garage;

namespace DB.Progress.Quests.Region_2
{
    public class ExpertShifting:VisibleQuest
    {
        public override string iconName { get { return "shifting"; } }

        /// <summary>
        /// Registered as QuestType.additional, while the other region 2 quests here use
        /// QuestType.important.
        /// </summary>
        public ExpertShifting() : base(QuestID.region_2_ExpertShifting, QuestType.additional)
        {
            SetName("quest.name.region_2.expertShifting");

            SetSteps(new QuestStep[] { new BestShifting(this, 25, QuestStep.RaceTypeFilter.drag_expert,false,120) });
            SetReward(new ProgressReward[]
            {
                new Resources(ResourceID.solenoid,1),
                new Money(4500),
                new Resources(ResourceID.lubricate,1)
            });
        }

        public override void BeginExecution()
        {
            GoToCitymap();
        }
        /// <summary>
        /// Complite, Init and Remove only forward to the base class.
        /// </summary>
        public override void Complite()
        {
            base.Complite();
        }
        public override void Finish()
        {
            // base.Finish runs first, so TireHeating is added only after this quest's own finish
            // logic has run.
            base.Finish();
            AddQuest(QuestID.region_2_TireHeating);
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
