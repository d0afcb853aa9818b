using DB.Events;

namespace DB.Progress.Quests.Training
{
    /// <summary>
    /// Training: the second boss race, opened after the first free chest. Hidden; it completes when the player beats the next boss.
    /// </summary>
    public class FirstBoss_2 : HiddenQuest
    {
        public FirstBoss_2() : base(QuestID.training_FirstBoss_2)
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
