namespace DB.Activty
{
    /// <summary>
    /// Race distance: quarter is 402 m, half 804 m, mile 1609 m. A missing "length" reads as 1,
    /// a quarter.
    /// </summary>
    public enum RaceLength
    {
        none = 0,
        quarter = 1,
        half = 2,
        mile = 3
    }
}
