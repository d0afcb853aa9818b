/*
 * Chest slot states, with unknown at -1 and empty at 0, the default.
 */
namespace DB.Chest
{
    public enum ChestSlotState
    {
        unknown = -1,
        empty = 0,
        full = 1,
        openning = 2,
        opened = 3
    }
}
