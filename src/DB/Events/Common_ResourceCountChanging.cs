namespace DB.Events
{
    /// <summary>
    /// The same change as Resource_CountChanging, for the listeners of the common resource event.
    /// </summary>
    public class Common_ResourceCountChanging : GameEvent
    {
        public readonly ResourceID resource;
        public readonly int delta;
        public readonly ResourceSource source;
        public Common_ResourceCountChanging(ResourceID resource, int delta, ResourceSource source)
        {
            this.resource = resource;
            this.delta = delta;
            this.source = source;
        }
    }
}
