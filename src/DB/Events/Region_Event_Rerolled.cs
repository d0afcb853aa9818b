/*
 * Carries a region's swap of one event activity for another, so listeners get the region, the
 * replaced activity and its replacement in one object.
 */
using DB.Activty;
using DB.Activty.Events;

namespace DB.Events
{
    /// <summary>
    /// The region's event activity was replaced: prevEvent by nextEvent.
    /// </summary>
    public class Region_Event_Rerolled : GameEvent
    {
        public readonly Region region;
        public readonly EventActivity prevEvent;
        public readonly EventActivity nextEvent;
        /// <summary>
        /// Stores the three arguments as given, without null checks; the readonly fields are set
        /// only here.
        /// </summary>
        public Region_Event_Rerolled(Region region, EventActivity prevEvent, EventActivity nextEvent)
        {
            this.region = region;
            this.prevEvent = prevEvent;
            this.nextEvent = nextEvent;
        }
    }
}
