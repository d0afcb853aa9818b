/*
 * Sets up an important quest with one economic OpenChest step. Its reward is money, metal,
 * aluminium and plastic. Unlike most quests here, starting it sends the player to the garage and
 * opens the chest toolkit, but only while the step is still open.
 */
using System;
using System.Collections.Generic;
using DB.Progress.Quests.Steps.Economic;
using DB.Progress.Rewards;
using DB.GUI.Garage.Storage.Chests;

namespace DB.Progress.Quests.Region_2
{
    public class OpenChest : VisibleQuest
    {
        public override string iconName { get { return "economic"; } }

        public OpenChest() : base(QuestID.region_2_OpenChest, QuestType.important)
        {
            SetName("quest.name.region_2.openChest");

            // The step is written as Steps.Economic.OpenChest because the bare name OpenChest
            // resolves to this quest class.
            SetSteps(new QuestStep[] { new Steps.Economic.OpenChest(this, 4, 120) });

            SetReward(new ProgressReward[]
               {
                    new Money(5200),
                    new Resources(ResourceID.metall,3),
                    new Resources(ResourceID.aluminium,2),
                    new Resources(ResourceID.plastic,1)
               });
        }

		public override void BeginExecution()
		{
            // The garage environment is read before ReturnToGarage is called. The lambda captures
            // this local, so the toolkit is pushed onto the garage that was current when the quest
            // began.
            Environments.OwnerGarage garageEnv = Environments.OwnerGarage.current;

            // If the step is already complete, BeginExecution does nothing: it opens neither the
            // garage nor the city map.
            if (!steps[0].complited)
            {
                ReturnToGarage(() =>
                {
                    garageEnv.garageGUI.PushToolkit(new ChestsTB(garageEnv));
                });
            }
        }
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
