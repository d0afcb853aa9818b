/*
 * Storage partitions chasts, boosters and resources, numbered 0 to 2.
 */
namespace DB.GUI.Garage.Storage
{
    public enum StoragePartition
    {
        chasts,
        boosters,
        resources
    }
}
