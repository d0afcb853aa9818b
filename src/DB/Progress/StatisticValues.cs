/*
 * Two statistic values: resource_add (0) and booster_used (1).
 */
using System;

namespace DB.Progress
{
    public enum StatisticValues
    {
        resource_add,
        booster_used
    }
}
