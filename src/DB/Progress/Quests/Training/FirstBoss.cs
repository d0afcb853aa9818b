using DB.Events;

namespace DB.Progress.Quests.Training
{
    /// <summary>
    /// Training: the first boss race. Hidden; it unlocks the boss on the map and completes when the player beats a boss
    /// (the region's first). The first boss's win opens the boosters and the free chest, and its training.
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

            var script = GetExisting<GloabelTrainingScript>();
            if (script != null)
                script.UnlockActivity(GloabelTrainingScript.ActivityType.boss);
        }

        void BossComplited(Region_Boss_Complited evnt)
        {
            if (id == QuestID.training_FirstBoss)
            {
                GameProgress.SetFlag(ProgressFlag.boostersUseAvailable);
                GameProgress.SetFlag(ProgressFlag.freeChestAvailable);
                AddQuest(QuestID.training_FirstFreeChest);
            }
            Complite();
        }

        protected override void Remove()
        {
            base.Remove();
            Manager.onBossComplited -= BossComplited;
        }
    }
}
