/*
 * Carries one integer tier in a GameEvent; the constructor stores it without any range check.
 */
namespace DB.Events
{
    public class Chests_TierUpgraded : GameEvent
    {
        public readonly int tier;
        public Chests_TierUpgraded(int tier)
        {
            this.tier = tier;
        }
    }
}
