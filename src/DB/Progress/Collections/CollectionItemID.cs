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

        _length =5
    }
}
