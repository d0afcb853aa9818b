/*
 * Sets up an important quest with one BestShifting step for any race type. Its boolean argument is
 * true, where ExpertShifting and Perfectionist pass false. Spender adds this quest. Finish adds
 * nothing, so the Perfectionist, Handicap, Spender, Supershifter branch ends here.
 */
using System;
using System.Collections.Generic;
using DB.Progress.Quests.Steps.Race;
using DB.Progress.Rewards;
// using DB.GUI.Menu.Region; (no such namespace in this version: a DB.GUI.Menu namespace would hide LanteTra.UI.Menu)

namespace DB.Progress.Quests.Region_2
{
    public class Supershifter : VisibleQuest
    {
        public override string iconName { get { return "shifting"; } }

        public Supershifter() : base(QuestID.region_2_Supershifter, QuestType.important)
        {
            SetName("quest.name.region_2.superShifter");

            SetSteps(new QuestStep[] { new BestShifting(this, 10, QuestStep.RaceTypeFilter.any,true,120) });

            SetReward(new ProgressReward[]
               {
                    new Money(5000),
                    new Resources(ResourceID.metall,2),
                    new Gold(5)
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
