using DB.Progress;
using DB.Cards;

namespace DB.Events
{
    /// <summary>
    /// A reward card was opened, from a chest or a race.
    /// </summary>
    public class BonusCard_Opened : GameEvent
    {
        public readonly ProgressReward reward;
        public readonly CardSource source;
        public BonusCard_Opened(ProgressReward reward, CardSource source)
        {
            this.reward = reward;
            this.source = source;
        }
    }
}
