using System;

namespace DB.Progress.MetaData
{
    /// <summary>
    /// Tier values match their numbers, 0 to 4.
    /// </summary>
    public enum LiveTimeValueTier
    {
        tier_0 = 0,
        tier_1 = 1,
        tier_2 = 2,
        tier_3 = 3,
        tier_4 = 4,
        // The tier before any threshold is reached.
        default_type = tier_0
    }
}
