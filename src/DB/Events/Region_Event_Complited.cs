using DB.Activty;
using DB.Activty.Events;

namespace DB.Events
{
    /// <summary>
    /// An event activity (tournament) of the region was completed.
    /// </summary>
    public class Region_Event_Complited : GameEvent
    {
        public readonly Region region;
        public readonly EventActivity complitedEvent;
        public Region_Event_Complited(Region region, EventActivity complitedEvent)
        {
            this.region = region;
            this.complitedEvent = complitedEvent;
        }
    }
}
