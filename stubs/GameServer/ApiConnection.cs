// Stands in for the game's server: one client's TCP connection to the server API (framed JSON requests in, responses and events out).
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

namespace GameServer
{
	/// <summary>
	/// All queued messages go out in one write, so a read of the client often holds several
	/// (ServerAPI.MergeDataSlices splits them on their terminators).
	/// </summary>
	public sealed class ApiConnection
	{
		static readonly JsonSerializerOptions writeOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

		readonly TcpClient client;
		readonly NetworkStream stream;
		readonly OnlineServer server;
		readonly ApiMessageSplitter splitter = new ApiMessageSplitter();
		readonly Queue<JsonObject> responses = new Queue<JsonObject>();
		readonly List<JsonObject> events = new List<JsonObject>();
		Thread reader;

		public bool closed { get; private set; }
		public PlayerState player;

		internal ApiConnection(OnlineServer server, TcpClient client)
		{
			this.server = server;
			this.client = client;
			client.NoDelay = true;
			stream = client.GetStream();
			stream.WriteTimeout = 2000;
		}

		internal void Start()
		{
			reader = new Thread(ReadLoop) { IsBackground = true, Name = "GameServer.ApiConnection" };
			reader.Start();
		}

		void ReadLoop()
		{
			byte[] buffer = new byte[16 * 1024];
			try
			{
				while (!closed)
				{
					int read = stream.Read(buffer, 0, buffer.Length);
					if (read <= 0) break;
					foreach (string message in splitter.Push(buffer, read))
						server.HandleMessage(this, message);
				}
			}
			catch (Exception)
			{
			}
			server.ConnectionClosed(this);
			Close();
		}

		/// <summary>Queues the reply to request reqId (called under the server lock).</summary>
		internal void QueueResponse(int reqId, int code, string error, JsonObject data)
		{
			JsonObject root = new JsonObject();
			root["reqId"] = reqId;
			root["status"] = new JsonObject { ["code"] = code, ["error"] = error ?? string.Empty };
			root["responce"] = data ?? new JsonObject();
			responses.Enqueue(root);
		}

		/// <summary>Queues a server event (called under the server lock).</summary>
		internal void QueueEvent(JsonObject serverEvent)
		{
			events.Add(serverEvent);
		}

		/// <summary>Sends every queued response, the events riding on the first message (called under the server lock).</summary>
		internal void Flush()
		{
			if (closed) return;
			if (responses.Count == 0 && events.Count == 0) return;

			List<byte> output = new List<byte>(1024);
			do
			{
				JsonObject message;
				if (responses.Count > 0)
				{
					message = responses.Dequeue();
				}
				else
				{
					message = new JsonObject();
					message["reqId"] = -1;
				}
				JsonArray list = new JsonArray();
				foreach (JsonObject e in events) list.Add(e);
				events.Clear();
				message["events"] = list;
				output.AddRange(ApiFraming.Frame(message.ToJsonString(writeOptions)));
			}
			while (responses.Count > 0);

			try
			{
				byte[] framed = output.ToArray();
				stream.Write(framed, 0, framed.Length);
			}
			catch (Exception)
			{
				Close();
			}
		}

		internal void Close()
		{
			if (closed) return;
			closed = true;
			try { client.Close(); } catch (Exception) { }
		}
	}
}
