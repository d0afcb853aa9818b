/*
 * Statistic partitions resource, chest and race, numbered 0 to 2.
 */
using System;

namespace DB.Progress
{
    public enum StatisticPartition
    {
        resource,
        chest,
        race
    }
}
