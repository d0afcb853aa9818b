/*
 * Flags for changed player state; everything is int.MaxValue, which sets every bit except the sign
 * bit.
 */
using System;

namespace DB.Online
{
    [Flags]
    public enum PlayerStateChanged
    {
        nothing = 0,
        rating = 1,
        tickets = 2,
        everything = int.MaxValue
    }
}
