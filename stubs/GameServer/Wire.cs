// Stands in for the game's server: the wire formats of the server API (TCP) and the race server (UDP), as the client code speaks them.
using System;
using System.Collections.Generic;
using System.Text;

namespace GameServer
{
	/// <summary>
	/// Server API framing: each message is UTF-8 JSON (no BOM) followed by two zero bytes.
	/// </summary>
	public static class ApiFraming
	{
		public static readonly UTF8Encoding Utf8NoBom = new UTF8Encoding(false);

		public static byte[] Frame(string json)
		{
			byte[] body = Utf8NoBom.GetBytes(json);
			byte[] framed = new byte[body.Length + 2];
			Buffer.BlockCopy(body, 0, framed, 0, body.Length);
			return framed;
		}
	}

	/// <summary>
	/// Splits a TCP byte stream into messages on the double zero terminator.
	/// </summary>
	public sealed class ApiMessageSplitter
	{
		readonly List<byte> buffer = new List<byte>(4096);

		/// <summary>Appends received bytes and returns every complete message found.</summary>
		public List<string> Push(byte[] data, int count)
		{
			List<string> messages = new List<string>();
			for (int i = 0; i < count; i++)
			{
				byte b = data[i];
				if (b == 0 && buffer.Count > 0 && buffer[buffer.Count - 1] == 0)
				{
					buffer.RemoveAt(buffer.Count - 1);
					if (buffer.Count > 0)
						messages.Add(ApiFraming.Utf8NoBom.GetString(buffer.ToArray()));
					buffer.Clear();
				}
				else
				{
					buffer.Add(b);
				}
				if (buffer.Count > 1024 * 1024)
					buffer.Clear();	// a runaway message without terminator is dropped
			}
			return messages;
		}
	}

	/// <summary>
	/// The request signature of the server API session (the client's SessionData.GetSign): the
	/// user id, the secret key bytes and the request id.
	/// </summary>
	public static class SessionSign
	{
		public static ulong Compute(ulong userID, byte[] secretKey, ulong requestID)
		{
			if (secretKey == null) return 0;
			ulong mod = Modificator(requestID);
			ulong result = userID ^ mod;
			for (int i = 0; i < secretKey.Length; i++)
			{
				ulong letter = secretKey[i];
				for (int j = 0; j < 8; j++)
				{
					result = result << 1;
					result = result | ((letter >> j) & 1);
					if ((result & 0x8000000000000000) != 0)
						result = result ^ mod;
				}
			}
			return result >> 1;
		}

		static ulong Modificator(ulong requestID)
		{
			unchecked
			{
				ulong a = requestID;
				ulong v = (requestID + 1) * (requestID + 4);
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
		}
	}

	/// <summary>Race server request codes (client's DB.Race.Online.RequestCode).</summary>
	public enum RaceRequestCode : byte
	{
		ping = 1,
		autorization = 2,
		controllState = 10
	}

	/// <summary>Race server chunk types: credentials (1), physic snapshot (100), state snapshot (101).</summary>
	public enum RaceChunkType : byte
	{
		credentials = 1,
		physicSnapshot = 100,
		stateSnapshot = 101
	}

	/// <summary>Race stages as the client numbers them (DB.Race.RaceState).</summary>
	public enum RaceStage : byte
	{
		waitPlayerConnectiong = 0,
		tireHeating = 3,
		tireHeatingEnded = 4,
		startPrepare = 5,
		classicStartProcess = 6,
		inProgress = 9,
		ended = 10
	}

	/// <summary>Start lights as the client numbers them (DB.Race.SemophoreState).</summary>
	public enum Lights : byte
	{
		waitPlayers = 0,
		stady = 1,
		waitLaunch = 2,
		ready_1 = 3,
		ready_2 = 4,
		ready_3 = 5,
		go = 6
	}

	/// <summary>Ready flags the client sends in its control state (PlayerReadyState).</summary>
	public enum ReadyState : byte
	{
		notReady = 0,
		connectedAndLoaded = 1,
		heatingComplited = 2,
		startPrepared = 3,
		raceComplited = 10
	}

	/// <summary>
	/// A request datagram from a race client: code, client id (2 bytes, little-endian), the fixed
	/// bytes 128 and 235, payload length (1 byte), payload.
	/// </summary>
	public struct RaceRequest
	{
		public RaceRequestCode code;
		public int clientID;
		public byte[] payload;

		public static bool TryParse(byte[] data, int count, out RaceRequest request)
		{
			request = new RaceRequest();
			if (count < 6 || data[3] != 128 || data[4] != 235) return false;
			int length = data[5];
			if (6 + length > count) return false;
			request.code = (RaceRequestCode)data[0];
			request.clientID = (short)(data[1] | (data[2] << 8));
			request.payload = new byte[length];
			Buffer.BlockCopy(data, 6, request.payload, 0, length);
			return true;
		}

		/// <summary>Builds a request datagram, as the client's RaceServerConnection.SendRequest does.</summary>
		public static byte[] Build(RaceRequestCode code, int clientID, byte[] payload)
		{
			byte[] data = new byte[6 + payload.Length];
			data[0] = (byte)code;
			data[1] = (byte)(clientID & 255);
			data[2] = (byte)((clientID >> 8) & 255);
			data[3] = 128;
			data[4] = 235;
			data[5] = (byte)payload.Length;
			Buffer.BlockCopy(payload, 0, data, 6, payload.Length);
			return data;
		}

		public int ReadInt(int offset)
		{
			return payload[offset] | (payload[offset + 1] << 8) | (payload[offset + 2] << 16) | (payload[offset + 3] << 24);
		}

		public short ReadShort(int offset)
		{
			return (short)(payload[offset] | (payload[offset + 1] << 8));
		}
	}

	/// <summary>
	/// Builds a server datagram of chunks: type (1 byte), length (2 bytes little-endian, header
	/// included), body. Numbers are little-endian; fixed floats are 24 bits (thousandths in bits
	/// 0-9, whole part in bits 10-21, sign in bit 23).
	/// </summary>
	public sealed class ChunkWriter
	{
		readonly List<byte> data = new List<byte>(256);
		int chunkStart = -1;

		public ChunkWriter Begin(RaceChunkType type)
		{
			chunkStart = data.Count;
			data.Add((byte)type);
			data.Add(0);
			data.Add(0);
			return this;
		}

		public ChunkWriter End()
		{
			int length = data.Count - chunkStart;
			data[chunkStart + 1] = (byte)(length & 255);
			data[chunkStart + 2] = (byte)((length >> 8) & 255);
			chunkStart = -1;
			return this;
		}

		public ChunkWriter Byte(int value) { data.Add((byte)value); return this; }

		public ChunkWriter Short(int value)
		{
			data.Add((byte)(value & 255));
			data.Add((byte)((value >> 8) & 255));
			return this;
		}

		public ChunkWriter Int24(int value)
		{
			data.Add((byte)(value & 255));
			data.Add((byte)((value >> 8) & 255));
			data.Add((byte)((value >> 16) & 255));
			return this;
		}

		public ChunkWriter Fixed(float value)
		{
			return Int24(EncodeFixed(value));
		}

		public static int EncodeFixed(float value)
		{
			bool negative = value < 0;
			float abs = Math.Abs(value);
			if (float.IsNaN(abs)) abs = 0;
			int whole = (int)Math.Floor(abs);
			int tail = (int)Math.Round((abs - whole) * 1000f);
			if (tail >= 1000) { whole++; tail -= 1000; }
			if (whole > 4095) { whole = 4095; tail = 999; }
			int encoded = tail | (whole << 10);
			if (negative && encoded != 0) encoded |= 1 << 23;
			return encoded;
		}

		public byte[] ToArray() { return data.ToArray(); }
	}
}
