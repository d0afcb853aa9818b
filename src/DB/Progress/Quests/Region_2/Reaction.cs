/*
 * Sets up an important quest with one ExpertRection step. Its reward is a tube and two
 * economy_card_T2 boosters, with no money. Finishing it adds HalfmileExpert, which later branches
 * into ExpertBoosters and PerfectRace.
 */
using System;
using System.Collections.Generic;
using DB.Progress.Quests.Steps.Race;
using DB.Progress.Rewards;
using DB.GUI.Garage;

namespace DB.Progress.Quests.Region_2
{
    public class Reaction:VisibleQuest
    {
        public override string iconName { get { return "time"; } }

        public Reaction() : base(QuestID.region_2_Reaction, QuestType.important)
        {
            SetName("quest.name.region_2.reaction");

            SetSteps(new QuestStep[] { new ExpertRection(this, 0.16f, 5, 120)});

            // The reward uses the Rewards.Boosters type, keyed by a Boosters.BoosterId value and a
            // count.
            SetReward(new ProgressReward[]
               {
                    new Resources(ResourceID.tube,1),
                    new Rewards.Boosters(Boosters.BoosterId.economy_card_T2,2)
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
            AddQuest(QuestID.region_2_HalfmileExpert);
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
