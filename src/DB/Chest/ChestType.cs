/*
 * Chest types, with fixed numbers that leave gaps between groups; undefined is -1.
 */
namespace DB.Chest
{
    public enum ChestType
    {
        undefined = -1,
        free = 0,
        small = 1,
        medium = 2,
        huge = 3,
        shop_legend = 11,
        shop_epic = 12,
        custom = 50
    }
}
