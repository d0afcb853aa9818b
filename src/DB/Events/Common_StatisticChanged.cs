using DB.Progress;

namespace DB.Events
{
    /// <summary>
    /// A statistic value of a partition changed.
    /// </summary>
    public class Common_StatisticChanged : GameEvent
    {
        public readonly StatisticPartition part;
        public readonly StatisticValues value;
        public Common_StatisticChanged(StatisticPartition part, StatisticValues value)
        {
            this.part = part;
            this.value = value;
        }
    }
}
