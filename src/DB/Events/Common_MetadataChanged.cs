/*
 * Carries a MetadataValue, kept in a field named partition, as the payload of this GameEvent.
 */
namespace DB.Events
{
    public class Common_MetadataChanged : GameEvent
    {
        public readonly MetadataValue partition;
        public Common_MetadataChanged(MetadataValue partition)
        {
            this.partition = partition;
        }
    }
}
