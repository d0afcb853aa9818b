/*
 * Pairs a Region with an Activity_Ladder in one GameEvent; the constructor stores both arguments
 * unchanged, and neither field can be reassigned.
 */
using DB.Activty;

namespace DB.Events
{
    public class Region_LadderActivityInitialyzing : GameEvent
    {
        public readonly Region region;
        public readonly Activity_Ladder activity;
        public Region_LadderActivityInitialyzing(Region region, Activity_Ladder activity)
        {
            this.region = region;
            this.activity = activity;
        }
    }
}
