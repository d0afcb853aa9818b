/*
 * Pairs a name and a gold cost with an onPurchased Action, which is null in a default struct.
 */
using System;

namespace DB.GUI.Garage.Vinyl.Base
{
    public struct Purchase
    {
        public string name;
        public int goldCost;
        public Action onPurchased;
    }
}
