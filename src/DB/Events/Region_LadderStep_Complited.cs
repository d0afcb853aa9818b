using DB.Activty;

namespace DB.Events
{
    /// <summary>
    /// A ladder step was won: complited is the ladder as it was won, next the ladder now shown.
    /// </summary>
    public class Region_LadderStep_Complited : GameEvent
    {
        public readonly Region region;
        public readonly Activity_Ladder complited;
        public readonly Activity_Ladder next;
        public Region_LadderStep_Complited(Region region, Activity_Ladder complited, Activity_Ladder next)
        {
            this.region = region;
            this.complited = complited;
            this.next = next;
        }
    }
}
