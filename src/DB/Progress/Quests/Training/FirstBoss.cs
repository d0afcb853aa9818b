using DB.Events;

namespace DB.Progress.Quests.Training
{
    /// <summary>
    /// Training: the first boss race. Hidden; it completes when the player beats a boss (the region's first).
    /// </summary>
    public class FirstBoss : HiddenQuest
    {
        public FirstBoss() : this(QuestID.training_FirstBoss)
        {
        }

        protected FirstBoss(QuestID id) : base(id)
        {
        }

        public override void Init()
        {
            base.Init();
            Manager.onBossComplited += BossComplited;
        }

        void BossComplited(Region_Boss_Complited evnt)
        {
            Complite();
        }

        protected override void Remove()
        {
            base.Remove();
            Manager.onBossComplited -= BossComplited;
        }
    }
}
