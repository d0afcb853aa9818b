/*
 * Writes bytes, shorts and ints in little-endian order into a buffer of fixed size, with length
 * serving both as the write position and as the number of bytes written so far.
 */
using UnityEngine;

namespace DB.Race.Online
{
	public class RequestBufferWriter
	{
		public RequestBufferWriter(int length)
		{
			this.rawBuffer = new byte[length];
		}

		public void Clear()
		{
			// Only the count is reset; old bytes stay in rawBuffer until later writes overwrite
			// them.
			this.length = 0;
		}

		public byte[] rawBuffer;

		public void WriteByte(byte value)
		{
			this.rawBuffer[this.length] = (byte)(value);
			this.length += 1;
		}

		public void WriteShort(short value)
		{
			this.rawBuffer[this.length + 0] = (byte)((value >> 0 * 8) & 0xFF);
			this.rawBuffer[this.length + 1] = (byte)((value >> 1 * 8) & 0xFF);
			this.length += 2;
		}

		public void WriteInt(int value)
		{
			this.rawBuffer[this.length + 0] = (byte)((value >> 0 * 8) & 0xFF);
			this.rawBuffer[this.length + 1] = (byte)((value >> 1 * 8) & 0xFF);
			this.rawBuffer[this.length + 2] = (byte)((value >> 2 * 8) & 0xFF);
			this.rawBuffer[this.length + 3] = (byte)((value >> 3 * 8) & 0xFF);
			this.length += 4;
		}

		public int length { get; private set; }
	}
}
