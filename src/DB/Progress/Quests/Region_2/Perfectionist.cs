/*
 * Sets up an important quest with two steps, DragBestStarting and BestShifting (any race type).
 * Its reward is money plus chips, bolts and rubber. Finishing it adds Handicap, which then
 * branches into Spender and NeckAndNeck.
 */
using System;
using System.Collections.Generic;
using DB.Progress.Quests.Steps.Race;
using DB.Progress.Rewards;
// using DB.GUI.Menu.Region; (no such namespace in this version: a DB.GUI.Menu namespace would hide LanteTra.UI.Menu)

namespace DB.Progress.Quests.Region_2
{
    public class Perfectionist:VisibleQuest
    {
        public override string iconName { get { return "shifting"; } }

        public Perfectionist():base(QuestID.region_2_Perfectionist,QuestType.important)
        {
            SetName("quest.name.region_2.perfectionist");

            // Steps keep the array order, so DragBestStarting is steps[0] and BestShifting is
            // steps[1]. This is the same indexing that OpenChest and Tolerance rely on.
            SetSteps(new QuestStep[] { new DragBestStarting(this, 5, false, 80), new BestShifting(this, 20, QuestStep.RaceTypeFilter.any,false,50) });

            SetReward(new ProgressReward[]
               {
                    new Money(4000),
                    new Resources(ResourceID.chip,2),
                    new Resources(ResourceID.bolt,2),
                    new Resources(ResourceID.rubber,1)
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
            base.Finish();
            AddQuest(QuestID.region_2_Handicap);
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
