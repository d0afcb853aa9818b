namespace DB.Events
{
    /// <summary>
    /// Base of every event the Manager hands to its listeners (named GameEvent, not Event, so that
    /// files using both DB.Events and LanteTra.UI keep LanteTra.UI.Event); each event class carries its own
    /// fields.
    /// </summary>
    public abstract class GameEvent
    {
    }
}
