using System;

namespace DB.Progress
{
    /// <summary>
    /// Tiers start at 1; 0 is not a tier.
    /// </summary>
    public enum PerkTier
    {
        tier_1 = 1,
        tier_2 = 2,
        tier_3 = 3
    }
}
