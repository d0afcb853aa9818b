/*
 * Keeps collection item counts in an array indexed by the item id's integer value. Load rebuilds
 * the array from the "list" JSON array, and Save writes the counts back in the same order.
 * GetItems therefore needs Load to have run first.
 */
using LanteTra.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

namespace DB.Progress.Collections
{
    public static class Storage
    {
        static Item[] items;

        public static void Init()
        {
            
        }
        public static Item GetItems(CollectionItemID item)
        {
            System.Int32 index = (int)item;
            return items[index];
        }

        public static void Load(Dictionary<string, object> json)
        {
            // Five slots are built, for ids 0 to 4. Each takes the list entry at its own position,
            // with 0 given as the fallback, and later list entries are not read.
            int count = 5;
            items = new Item[count];

            var list = json.GetArray("list", 10);

            for(int i = 0; i < items.Length; i++)
            {
                var item = new Item((CollectionItemID)i, list.GetInt(i, 0));
                items[i] = item;
            }           
        }
        public static void Save(StringBuilder stream)
        {
            stream.Append('{');
            {
                stream.Append("\"list\":[");
                for (int i = 0; i < items.Length; i++)
                {
                    if (i != 0)
                        stream.Append(',');
                    stream.Append(items[i].count);
                }
                stream.Append(']');
            }
            stream.Append('}');
        }
    }
}
