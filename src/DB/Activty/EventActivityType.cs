namespace DB.Activty
{
    /// <summary>
    /// The kind of a region's event activity; saves store the number.
    /// </summary>
    public enum EventActivityType
    {
        swap = 0,
        tournament = 1
    }
}
