/*
 * Sets up an important quest with one NeckAndNeck race step and a reward of money, plastic and a
 * spring. Handicap adds this quest. Finish adds no follow-up, so this branch of the chain ends
 * here.
 */
using System;
using System.Collections.Generic;
using DB.Progress.Quests.Steps.Race;
using DB.Progress.Rewards;
// using DB.GUI.Menu.Region; (no such namespace in this version: a DB.GUI.Menu namespace would hide LanteTra.UI.Menu)

namespace DB.Progress.Quests.Region_2
{
    public class NeckAndNeck : VisibleQuest
    {
        public override string iconName { get { return "race"; } }

        public NeckAndNeck() : base(QuestID.region_2_NeckAndNeck, QuestType.important)
        {
            SetName("quest.name.region_2.neckAndNeck");

            // The step is written as Steps.Race.NeckAndNeck because, inside this class, the bare
            // name NeckAndNeck resolves to the quest class itself.
            SetSteps(new QuestStep[] { new Steps.Race.NeckAndNeck(this, 0.065f, 5, 90) });

            SetReward(new ProgressReward[]
               {
                    new Money(4800),
                    new Resources(ResourceID.plastic,1),
                    new Resources(ResourceID.spring,1)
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
