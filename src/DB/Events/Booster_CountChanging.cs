using DB.Boosters;

namespace DB.Events
{
    /// <summary>
    /// A booster count changed; count is the new count.
    /// </summary>
    public class Booster_CountChanging : GameEvent
    {
        public readonly Booster booster;
        public readonly int count;
        public Booster_CountChanging(Booster booster, int count)
        {
            this.booster = booster;
            this.count = count;
        }
    }
}
