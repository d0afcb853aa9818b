/*
 * Holds one received datagram and reads values from data at a moving position. Seak and
 * SeakRelstive set the position, and each Read method returns the value there and moves past it.
 */
using System;

namespace LanteTra.Net.Sockets
{
    public class InDatagram
    {
        public int length;
        public byte type;
        private bool _processed;

        public byte[] data;
        private int readPointer;

        /// <summary>
        /// Latches: once set to true it cannot be set back to false.
        /// </summary>
        public bool processed
        {
            get
            {
                return _processed;
            }
            set
            {
                _processed = _processed ? true : value;
            }
        }

        public void Seak(int offset)
        {
            readPointer = offset;
        }

        public void SeakRelstive(int offset)
        {
            readPointer += offset;
        }

        /// <summary>
        /// BitConverter reads in the machine's byte order and throws when fewer bytes than needed
        /// remain in data; length is not checked.
        /// </summary>
        public int ReadInt()
        {
            int res = System.BitConverter.ToInt32(data, readPointer);
            readPointer += 4;
            return res;
        }

        public UInt16 ReadUShort()
        {
            UInt16 res = System.BitConverter.ToUInt16(data, readPointer);
            readPointer += 2;
            return res;
        }

        public short ReadShort()
        {
            short res = System.BitConverter.ToInt16(data, readPointer);
            readPointer += 2;
            return res;
        }

        public float ReadFloat()
        {
            float res = System.BitConverter.ToSingle(data, readPointer);
            readPointer += 4;
            return res;
        }

        /// <summary>
        /// Returns the byte at the old position; reading past the end of data throws.
        /// </summary>
        public byte ReadByte()
        {
            readPointer += 1;
            return data[readPointer - 1];
        }
    }
}
