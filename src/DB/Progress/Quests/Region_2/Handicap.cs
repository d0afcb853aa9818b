/*
 * Sets up an important quest with one WinWithoutNitro step, open to any race type. Its reward is
 * 4500 money, two aluminium and one rubber. Perfectionist adds this quest when it finishes.
 * Finishing this quest splits the chain into Spender and NeckAndNeck.
 */
using System;
using System.Collections.Generic;
using DB.Progress.Quests.Steps.Race;
using DB.Progress.Rewards;
// using DB.GUI.Menu.Region; (no such namespace in this version: a DB.GUI.Menu namespace would hide LanteTra.UI.Menu)

namespace DB.Progress.Quests.Region_2
{
    public class Handicap : VisibleQuest
    {
        public override string iconName { get { return "race"; } }

        public Handicap() : base(QuestID.region_2_Handicap, QuestType.important)
        {
            SetName("quest.name.region_2.handicap");

            SetSteps(new QuestStep[] { new WinWithoutNitro(this, 5, QuestStep.RaceTypeFilter.any, 110) });

            SetReward(new ProgressReward[]
               {
                    new Money(4500),
                    new Resources(ResourceID.aluminium,2),
                    new Resources(ResourceID.rubber,1)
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
            // The base finish logic runs before either follow-up quest is added.
            base.Finish();
            AddQuest(QuestID.region_2_Spender);
            AddQuest(QuestID.region_2_NeckAndNeck);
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
