using System;

namespace DB.Progress.Collections
{
    /// <summary>
    /// _length is 5, the count of items from paints to vinyls; unknown (-1) lies outside that
    /// range.
    /// </summary>
    public enum CollectionItemID
    {
        unknown = -1,
        paints =0,
        styling = 1,
        wheels = 2,
        skills = 3,
        vinyls = 4,

        _length =5,
        // The end of the item ids, for range checks.
        End = _length,
        // No item of this version: weight tables name it, and it matches no real item.
        GoldBunny = unknown
    }
}
