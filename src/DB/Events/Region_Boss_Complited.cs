using DB.Activty;

namespace DB.Events
{
    /// <summary>
    /// A boss was beaten: complitedBoss is the beaten one, nextBoss the one the region shows next.
    /// </summary>
    public class Region_Boss_Complited : GameEvent
    {
        public readonly Region region;
        public readonly Activity_Boss complitedBoss;
        public readonly Activity_Boss nextBoss;
        public Region_Boss_Complited(Region region, Activity_Boss complitedBoss, Activity_Boss nextBoss)
        {
            this.region = region;
            this.complitedBoss = complitedBoss;
            this.nextBoss = nextBoss;
        }
    }
}
