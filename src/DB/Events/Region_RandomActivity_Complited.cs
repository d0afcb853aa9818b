using DB.Activty;

namespace DB.Events
{
    /// <summary>
    /// The region's random activity was completed and replaced: prew by next.
    /// </summary>
    public class Region_RandomActivity_Complited : GameEvent
    {
        public readonly Region region;
        public readonly Activity_Random prew;
        public readonly Activity_Random next;
        public Region_RandomActivity_Complited(Region region, Activity_Random prew, Activity_Random next)
        {
            this.region = region;
            this.prew = prew;
            this.next = next;
        }
    }
}
