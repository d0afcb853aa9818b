using DB.Events;

namespace DB.Progress.Quests.Training
{
    /// <summary>
    /// Training: the second boss race, opened after the first free chest. Hidden; it completes when the player beats the next boss.
    /// It adds the crafting training once the free chest's dialog has taken the player from the garage: added while the garage
    /// still stands under that dialog, the crafting training pushes its tuning tree there at once (drawn off the screen behind
    /// the map); added later, it pushes the tree when the garage is back.
    /// </summary>
    public class FirstBoss_2 : FirstBoss
    {
        public FirstBoss_2() : base(QuestID.training_FirstBoss_2)
        {
        }

        public override void Init()
        {
            base.Init();
            Manager.onEnvironmentStateChanged += EnvironmentStateChanged;
        }

        void EnvironmentStateChanged(Environment_StateChanged evnt)
        {
            if (evnt.state == LanteTra.Environment_State.active && !(evnt.environment is Environments.OwnerGarage) && CheckCreateAllowed(QuestID.training_FirstCrafting))
                AddQuest(QuestID.training_FirstCrafting);
        }

        protected override void Remove()
        {
            base.Remove();
            Manager.onEnvironmentStateChanged -= EnvironmentStateChanged;
        }
    }
}
