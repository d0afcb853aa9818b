/*
 * Sets up the quest registered as region_2_Patience, with three steps in order: open chests, win
 * random races, heat tires. Its reward is 25000 money, an air damper and aluminium. No region 2
 * quest adds it. Region_3_Scenario adds it when the region 2 ladder reaches step 11.
 */
using System;
using System.Collections.Generic;
using DB.Progress.Quests.Steps.Race;
using DB.Progress.Rewards;
using DB.Progress.Quests.Steps.Economic;
using DB.GUI.Garage.Storage.Chests;

namespace DB.Progress.Quests.Region_2
{
    public class Tolerance : VisibleQuest
    {
        public override string iconName { get { return "race"; } }

        public Tolerance() : base(QuestID.region_2_Patience, QuestType.important)
        {
            SetName("quest.name.region_2.patience");

            // OpenChest and TireHeating are written with their namespaces because quest classes in
            // this Region_2 namespace share those names. Types in the enclosing namespace are
            // found before names brought in by using directives.
            SetSteps(new QuestStep[]
            {
                new Steps.Economic.OpenChest(this,10,150),
                new WinRandom(this,100,60),
                new Steps.Race.TireHeating(this,1f,20,70)
            });

            SetReward(new ProgressReward[]
               {
                    new Resources(ResourceID.airDampher,1),
                    new Resources(ResourceID.aluminium,2),
                    new Money(25000)
               });
        }

        public override void BeginExecution()
        {
            Environments.OwnerGarage garageEnv = Environments.OwnerGarage.current;

            // Only the first step decides where the player goes. While chests are still to be
            // opened, the garage opens with the chest toolkit. Once they are done, the city map
            // opens, even if later steps are unfinished.
            if (!steps[0].complited)
            {
                ReturnToGarage(() =>
                {
                    garageEnv.garageGUI.PushToolkit(new ChestsTB(garageEnv));
                });
            }
            else
            {
                GoToCitymap();
            }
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
