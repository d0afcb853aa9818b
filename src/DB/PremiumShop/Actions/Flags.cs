/*
 * Flag bits for a shop action; only dontSave, bit 0, is defined.
 */
using System;

namespace DB.PremiumShop.Actions
{
    [Flags]
    public enum Flags
    {
        nothing = 0,
        dontSave =1
    }
}
