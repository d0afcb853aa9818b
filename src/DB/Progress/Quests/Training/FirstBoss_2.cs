namespace DB.Progress.Quests.Training
{
    /// <summary>
    /// Training: the second boss race, opened after the first free chest. Hidden; it completes when the player beats the next boss.
    /// </summary>
    public class FirstBoss_2 : FirstBoss
    {
        public FirstBoss_2() : base(QuestID.training_FirstBoss_2)
        {
        }
    }
}
