/*
 * Reads little-endian values from a chunk of a received datagram through a cursor that starts at
 * the chunk's offset and advances with each read, so fields must be read in the order they were
 * written.
 */
using UnityEngine;
namespace DB.Race.Online
{
	public class Chank
	{
		public int chankType;
		public int chankLength;

		public Chank(int chankType, byte[] currentDatagramm, int seek, int length)
		{
			this.chankType = chankType;
			this.rawData = currentDatagramm;
			this.startOffset = this.seek = seek;
			this.endOffset = this.startOffset + length;
			chankLength = length;
		}

		byte[] rawData;
		int startOffset;
		int endOffset;
		int seek;

		public byte ReadByte()
		{
			byte value = rawData[this.seek];
			seek++;
			return value;
		}

		public short ReadShort()
		{
			// The two bytes are combined low byte first, and the cast supplies the sign: bytes
			// 0xFF, 0xFF give 65535, which becomes -1.
			var value = rawData[this.seek] +
				(rawData[this.seek + 1] << 8)
				;
			seek += 2;
			return (short)value;
		}

		public int ReadInt()
		{
			var value = rawData[this.seek] |
				(rawData[this.seek + 1] << 8) |
				(rawData[this.seek + 2] << 16) |
				(rawData[this.seek + 3] << 24)
				;
			seek += 4;
			return value;
		}

		public int ReadInt24()
		{
			var value = rawData[this.seek] |
				(rawData[this.seek + 1] << 8) |
				(rawData[this.seek + 2] << 16);

			seek += 3;
			return value;
		}

		public Vector2 ReadFixedVector2()
		{
			return new Vector2(
				ReadFixedFloat(),
				ReadFixedFloat()
			);
		}

		public Vector3 ReadFixedVector3()
		{
			return new Vector3(
				ReadFixedFloat(),
				ReadFixedFloat(),
				ReadFixedFloat()
			);
		}

		public float ReadFixedFloat()
		{
			// Bits 0 to 9 hold thousandths, bits 10 to 21 the whole part and bit 23 the sign; for
			// example, 5 << 10 | 250 reads as 5.25.
			var value = this.ReadInt24();
			var tail = (value & 1023) * 0.001f;
			var body = (value >> 10) & 4095;
			//sign
			if ((value & 1 << 23) != 0)
				return -(body + tail);

			return body + tail;
		}
	}
}
