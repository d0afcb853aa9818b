/*
 * Builds one outgoing datagram in a fixed 512-byte buffer: bytes 0–7 hold the id given to
 * GetDatargamm, bytes 8–9 the signature, byte 10 the type, and the payload starts at byte 11.
 * Callers call Reset, SetType and the Write methods, which store integers least significant byte
 * first and advance pointer. They then call GetDatargamm to fill the id and signature, and
 * GetLength for how many bytes of the returned buffer to send.
 */
using System;

namespace LanteTra.Net.Sockets
{
    public class DatagrammBuilder
    {
        public bool used;

        byte[] data;

        int pointer;

        int slot;

        internal DatagrammBuilder(int slot)
        {
            this.slot = slot;
            used = false;
            // Writes are not bounds-checked, so a payload past byte 511 throws
            // IndexOutOfRangeException.
            data = new byte[512];
            pointer = 0;
        }

        public void Reset()
        {
            // A new builder starts with pointer at 0, so Reset must run before the first write or
            // the payload would land in the header.
            pointer = 11;
        }

        public DatagrammBuilder SetType(byte datagrammType)
        {
            data[10] = datagrammType;
            return this;
        }

        public DatagrammBuilder WriteByte(byte value)
        {
            data[pointer] = value;
            pointer++;
            return this;
        }

        public DatagrammBuilder WriteSByte(sbyte value)
        {
            data[pointer] = (byte)value;
            pointer++;
            return this;
        }

        public DatagrammBuilder WriteShort(short value)
        {
            // Example: 0x1234 is written as 0x34 then 0x12.
            data[pointer] = (byte)(value & 0xff);
            data[pointer + 1] = (byte)((value >> 8) & 0xff);
            pointer += 2;
            return this;
        }

        public DatagrammBuilder WriteInt32(int value)
        {
            data[pointer] = (byte)((value >> 8 * 0) & 0xFF);
            data[pointer + 1] = (byte)((value >> 8 * 1) & 0xFF);
            data[pointer + 2] = (byte)((value >> 8 * 2) & 0xFF);
            data[pointer + 3] = (byte)((value >> 8 * 3) & 0xFF);
            pointer += 4;
            return this;
        }

        public DatagrammBuilder WriteUInt64(UInt64 value)
        {
            data[pointer] = (byte)((value >> 8 * 0) & 0xFF);
            data[pointer + 1] = (byte)((value >> 8 * 1) & 0xFF);
            data[pointer + 2] = (byte)((value >> 8 * 2) & 0xFF);
            data[pointer + 3] = (byte)((value >> 8 * 3) & 0xFF);
            data[pointer + 4] = (byte)((value >> 8 * 4) & 0xFF);
            data[pointer + 5] = (byte)((value >> 8 * 5) & 0xFF);
            data[pointer + 6] = (byte)((value >> 8 * 6) & 0xFF);
            data[pointer + 7] = (byte)((value >> 8 * 7) & 0xFF);
            pointer += 8;
            return this;
        }

        /// <summary>
        /// Проставление сигнатуры и возврат датаграммы.
        /// </summary>
        public byte[] GetDatargamm(UInt64 driverId, UInt32 secretCode)
        {
            //составление ид драйвера - не будем тупить сразу пишем так как надо
            int tmp = pointer;
            // The id is written at the start without losing the write position, which marks the
            // end of the payload.
            pointer = 0;
            WriteUInt64(driverId);
            pointer = tmp;

            UInt32 sign = 0;

            // The signature covers every written byte except its own two, so it must be computed
            // after the id and the whole payload are in place.
            for (int i = 0; i < pointer; i++)
            {
                if (i == 8 || i == 9) //пропускаем сигнатуру
                    continue;

                // Each step rotates sign left by two bits, mixes in the byte together with its
                // complement, then XORs in secretCode.
                var im = sign >> 30;
                sign = (uint)((sign << 2) | im);
                sign ^= (uint)(data[i] | (~data[i] << 8) | (data[i] << 16) | (~data[i] << 24));
                sign ^= secretCode;
            }

            // Only the low 16 bits of the 32-bit sign are stored.
            data[8] = (byte)((sign >> 8 * 0) & 0xFF);
            data[9] = (byte)((sign >> 8 * 1) & 0xFF);


            // The whole 512-byte buffer is returned; only its first GetLength() bytes belong to
            // the datagram.
            return data;
        }

        /// <summary>
        /// Возвращает объем Датаграммы
        /// </summary>
        public int GetLength()
        {
            return pointer;
        }

        public void Send(bool release = true)
        {
        }
    }
}
