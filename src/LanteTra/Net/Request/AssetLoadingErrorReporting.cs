/*
 * Bits that choose which asset errors to report: everything sets all three bits, internalOnly sets
 * parse and handler, and noMatch sets none.
 */
using System;

namespace LanteTra.Net.Request
{
    [Flags]
    public enum AssetLoadingErrorReporting
    {
        downloadError = 0b1,
        parseError = 0b10,
        handlerError =  0b100,
        everything = 0b111,
        internalOnly = 0b110,
        noMatch = 0b000
    }
}
