/*
 * Sets up an important quest with one WinRandomAtRow step. Its reward is money, plastic and a
 * chip. Finishing it adds ExpertShifting, which in turn leads to TireHeating and then to Collector
 * and OpenChest.
 */
using System;
using System.Collections.Generic;
using DB.Progress.Quests.Steps.Race;
using DB.Progress.Rewards;
// using DB.GUI.Menu.Region; (no such namespace in this version: a DB.GUI.Menu namespace would hide LanteTra.UI.Menu)

namespace DB.Progress.Quests.Region_2
{
    public class WinAtRow : VisibleQuest
    {
        public override string iconName { get { return "race"; } }

        public WinAtRow() : base(QuestID.region_2_WinAtRow, QuestType.important)
        {
            SetName("quest.name.region_2.winAtRow");

            SetSteps(new QuestStep[] { new WinRandomAtRow(this, 4, 75) });

            SetReward(new ProgressReward[]
               {
                    new Money(5000),
                    new Resources(ResourceID.plastic,1),
                    new Resources(ResourceID.chip,1)
               });
        }

        public override void BeginExecution()
        {
            GoToCitymap();
        }
        /// <summary>
        /// Complite, Init and Remove add nothing to the base behaviour.
        /// </summary>
        public override void Complite()
        {
            base.Complite();
        }
        public override void Finish()
        {
            base.Finish();
            AddQuest(QuestID.region_2_ExpertShifting);
        }

        public override void Init()
        {
            base.Init();
        }

		/// <summary>
		/// Remove only forwards to the base class.
		/// </summary>
		protected override void Remove ()
		{
            base.Remove();
		}
	}
}
