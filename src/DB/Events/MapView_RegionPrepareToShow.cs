/*
 * Carries a Region as this GameEvent's payload; the readonly field cannot change after
 * construction.
 */
using DB.Activty;

namespace DB.Events
{
    public class MapView_RegionPrepareToShow : GameEvent
    {
        public readonly Region region;
        public MapView_RegionPrepareToShow(Region region)
        {
            this.region = region;
        }
    }
}
