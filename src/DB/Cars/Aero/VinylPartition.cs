namespace DB.Cars.Aero
{
    /// <summary>
    /// Implicit values run 0 to 14, so _length is 15, the number of members before it, not_selected
    /// included.
    /// </summary>
    public enum VinylPartition
    {
        not_selected,
        primitives,
        geometry,
        strips,
        digits,
        stars,
        lightings,
        tribal,
        skulls,
        fire,
        erase,
        blot,
        wings,
        alphabet,
        flags,
        /// <summary>
        /// This must stay the last member, or it stops matching the count of partitions above it.
        /// </summary>
        _length,

        /// <summary>
        /// No shape chosen; the same value as not_selected.
        /// </summary>
        none = not_selected
    }
}
