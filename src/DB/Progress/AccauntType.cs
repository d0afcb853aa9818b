using System;

namespace DB.Progress
{
    /// <summary>
    /// Values are explicit, 0 to 2; simple is the default.
    /// </summary>
    public enum AccauntType
    {
        simple = 0,
        silver = 1,
        gold = 2,
        // Names other callers use for the base (non-premium) account, which spends fuel.
        none = simple,
        free = simple,
        Cadet = simple
    }
}
