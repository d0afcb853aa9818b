namespace DB.Cars
{
    /// <summary>
    /// State of a styling change in the garage: nothing to do, or the chosen variant must be bought
    /// before it can be kept.
    /// </summary>
    public enum StylingChangeState
    {
        undefined = 0,
        needBuy = 1
    }
}
