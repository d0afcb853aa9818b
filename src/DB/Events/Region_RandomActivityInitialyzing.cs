using DB.Activty;

namespace DB.Events
{
    /// <summary>
    /// A random activity of the region is made; listeners may change its rewards before it is shown.
    /// </summary>
    public class Region_RandomActivityInitialyzing : GameEvent
    {
        public readonly Region region;
        public readonly Activity_Random activity;
        public Region_RandomActivityInitialyzing(Region region, Activity_Random activity)
        {
            this.region = region;
            this.activity = activity;
        }
    }
}
