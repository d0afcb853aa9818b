/*
 * Holds one collection item and its count. Each Increment adds the delta and raises a
 * count-changed event carrying the new total, the delta and the source.
 */
using LanteTra;
using System;
using UnityEngine;


namespace DB.Progress.Collections
{
    public class Item
    {
        public readonly CollectionItemID id;
        public int count { get; private set; }

        public Item(CollectionItemID id, int count)
        {
            this.id = id;
            this.count = count;
        }

        public void Increment(int delta, ResourceSource source)
        {
            count += delta;
            Events.Manager.Collection_ItemCountChange(id, count, delta, source);
        }
    }
}
