using DB.Progress.Collections;

namespace DB.Events
{
    /// <summary>
    /// A collection item count changed: count is the new count, delta the change.
    /// </summary>
    public class Collection_ItemsContChange : GameEvent
    {
        public readonly CollectionItemID item;
        public readonly int count;
        public readonly int delta;
        public readonly ResourceSource source;
        public Collection_ItemsContChange(CollectionItemID item, int count, int delta, ResourceSource source)
        {
            this.item = item;
            this.count = count;
            this.delta = delta;
            this.source = source;
        }
    }
}
