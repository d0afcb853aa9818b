using System.Collections.Generic;
using DB.Progress;

namespace DB.Events
{
    /// <summary>
    /// A chest's content is made; listeners may change the rewards list before it is shown and applied.
    /// </summary>
    public class Chests_OpeningPreprocessing : GameEvent
    {
        public readonly DB.Chest.Chest chest;
        public readonly List<ProgressReward> rewards;
        public Chests_OpeningPreprocessing(DB.Chest.Chest chest, List<ProgressReward> rewards)
        {
            this.chest = chest;
            this.rewards = rewards;
        }
    }
}
