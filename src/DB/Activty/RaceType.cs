namespace DB.Activty
{
    /// <summary>
    /// The kind of race an activity runs. Saves and region data store the number: a missing
    /// "type" reads as 1, a plain drag.
    /// </summary>
    public enum RaceType
    {
        none = 0,
        drag = 1,
        expert_drag = 2,
        rollon_drag = 3,
        breakout = 4,
        events = 5
    }
}
