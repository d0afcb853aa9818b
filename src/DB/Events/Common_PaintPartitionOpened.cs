/*
 * Holds a PaintPartition as this GameEvent's payload; the constructor stores the argument as
 * given, without checks.
 */
using DB.Cars;

namespace DB.Events
{
    public class Common_PaintPartitionOpened : GameEvent
    {
        public readonly PaintPartition partition;
        public Common_PaintPartitionOpened(PaintPartition partition)
        {
            this.partition = partition;
        }
    }
}
