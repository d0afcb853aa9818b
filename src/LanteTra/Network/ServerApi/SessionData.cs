/*
 * Holds a user's session: id, secret key and a request counter from which a per-request signature
 * is derived. GetRequestID returns the current counter and increments it. GetSign mixes userID, a
 * value derived from requestID and every bit of secretKeyData into one 64-bit number.
 */
using System;
using UnityEngine.Purchasing;
using LanteTra.Net;

namespace LanteTra.Network.ServerApi
{
    /// <summary>
    /// Being a struct, a copy has its own requestID; GetRequestID on a copy does not advance the
    /// original.
    /// </summary>
    public struct SessionData
    {
        public UInt64 userID;
        public string secretKeyString;
        public byte[] secretKeyData;
        public UInt64 requestID;

        internal UInt64 GetSign()
        {
            // Without key data the signature is always 0.
            if (secretKeyData == null) return 0;

            UInt64 mod = GetUIDModificator();
            UInt64 result = (UInt64)((ulong)userID ^ mod);

            // Each key byte is fed in least significant bit first, one bit per shift; whenever the
            // top bit becomes set the value is XORed with mod. A 16-byte key feeds 128 bits.
            for (int i = 0; i < secretKeyData.Length; i++)
            {
                UInt64 letter = (UInt64)secretKeyData[i];

                for (int j = 0; j < 8; j++)
                {
                    result = result << 1;
                    result = result | ((letter >> j) & 1);

                    if ((result & 0x8000000000000000) != 0)
                    {
                        result = (UInt64)(result ^ mod);
                    }
                }
            }

            // The final shift drops one bit, so the top bit of the result is always 0.
            return result >> 1;
        }

        UInt64 GetUIDModificator()
        {
            // Arithmetic wraps modulo 2^64 in C#'s default unchecked context. For requestID 0 the
            // steps give v = 4, 48, 5904, 69802992 and finally a = 66243045364, and ~a is
            // returned.
            UInt64 a = requestID;
            UInt64 v = (requestID + 1) * (requestID + 4);
            a += v;
            v *= v + v + 4;
            a += v;
            v *= (v << 1) + 27;
            a += v;
            v *= (v << 1) + 15;
            a += v;
            v *= a % 1000;
            a += v;

            return ~a;
        }

        internal ulong GetRequestID()
        {
            ulong req = requestID;
            requestID++;
            return req;
        }
    }
}
