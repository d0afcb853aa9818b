/*
 * Two metadata keys: livetimeValue and livetimeValueTier, numbered 0 and 1.
 */
namespace DB.Events
{
    public enum MetadataValue
    {
        livetimeValue,
        livetimeValueTier
    }
}
