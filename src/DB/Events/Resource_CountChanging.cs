namespace DB.Events
{
    /// <summary>
    /// A craft resource count changed by delta (negative when spent), for the given source.
    /// </summary>
    public class Resource_CountChanging : GameEvent
    {
        public readonly ResourceID resource;
        public readonly int delta;
        public readonly ResourceSource source;
        public Resource_CountChanging(ResourceID resource, int delta, ResourceSource source)
        {
            this.resource = resource;
            this.delta = delta;
            this.source = source;
        }
    }
}
