/*
 * Declares plain data for wheel partitions: a description for each wheel, and the collection count
 * and silver and gold amounts tied to each partition.
 */
using DB.Activty;
using DB.Events;
using DB.GUI.Rewards;
using DB.Progress;
using DB.Progress.Collections;
using LanteTra.Common;
using UnityEngine;

namespace DB.Cars
{
    public struct WheelDescription
    {
        public readonly int id;
        public readonly WheelsPartition partition;

        /// <summary>
        /// The only mutable field here; every description the constructor builds starts closed.
        /// </summary>
        public bool opened;

        public WheelDescription(int id,WheelsPartition partition) {
            this.id = id;
            this.partition = partition;

            opened = false;
        }
    }

    public struct WheelsOpeningData
    {
        /// <summary>
        /// Set from the constructor's count parameter.
        /// </summary>
        public readonly int collectionCount;
        public readonly WheelsPartition partition;
        public readonly int silver;
        public readonly int gold;

        public WheelsOpeningData(WheelsPartition partition,int count,int silver,int gold)
        {
            this.partition = partition;
            this.collectionCount = count;
            this.silver = silver;
            this.gold = gold;
        }
    }
}
