using System;

namespace DB.Race.Scripts.Drag
{
    /// <summary>
    /// The shifts give nitro 2, rpm 4 and gear 8, so every is 14 and bit 0 is unused.
    /// </summary>
    [Flags]
    public enum CorrectionMask
    {
        nothing = 0,
        nitro = 1 << 0b01,
        rpm = 1 << 0b10,
        gear = 1 << 0b11,
        every = nitro | rpm | gear,
        /// <summary>
        /// Position and velocity are always corrected (see ApplayTo); these bits only let a caller
        /// mark them, they are outside every.
        /// </summary>
        position = 1 << 0b100,
        velocity = 1 << 0b101
    }
}
