/*
 * Map ids: unknown at 0, region 1 maps at 1 to 3, and region 2 from 10.
 */
namespace DB.Race
{
    public enum MapID
    {
        unknown = 0,
        region_1_Docks = 1,
        region_1_Illegal = 2,
        region_1_DragStrip = 3,
        region_2_MountinRoad = 10
    }
}
