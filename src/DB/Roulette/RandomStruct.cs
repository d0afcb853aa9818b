/*
 * Pairs a progress reward with two integer weights; DataRoulette.RandomItem uses weightOccurrence
 * to pick roulette slots.
 */
using DB.Progress;

namespace DB.Roulette
{
    public class RandomStruct
    {
        public int weightOccurrence;
        public int weightWinChance;
        public ProgressReward reward;

        public RandomStruct(ProgressReward reward,int weightOccurrence, int weightWinChance)
        {
            this.weightOccurrence = weightOccurrence;
            this.weightWinChance = weightWinChance;
            this.reward = reward;
        }
    }
}
