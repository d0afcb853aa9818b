using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using DB;
using DB.Online;
using DB.Progress.ServerConenction;
using GameServer;
using LanteTra;
using LanteTra.Common;
using LanteTra.Network.ServerApi;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The game's own online client (ServerConnection, ServerAPI, NetworkPlayer) against the server
	/// stand-in, started in this process on the port of GAME_SERVER_ADDRESS (127.0.0.1:4091, set by
	/// the ModuleInitializer; ServerConnection.Init reads it). The client runs on the game's update
	/// cycle, pumped here as the engine would, a frame every few milliseconds, within a time limit.
	/// </summary>
	public class OnlineTests
	{
		const float FrameTime = 1f / 30f;

		/// <summary>Runs frames until done() or the time limit; answers done().</summary>
		static bool Pump(Func<bool> done, double seconds = 5)
		{
			Stopwatch clock = Stopwatch.StartNew();
			while (!done())
			{
				if (clock.Elapsed.TotalSeconds > seconds) return false;
				LanteTra.Application.UpdateCycle(FrameTime);
				Thread.Sleep(5);
			}
			return true;
		}

		/// <summary>
		/// A new local profile is activated as ProfileSelect does (its new save holds no server
		/// session), after what the start (Initialization) prepares for the save's parse; and a
		/// connection left from an earlier test has seen its server go.
		/// </summary>
		static void ActivateNewLocalProfile()
		{
			Pump(() => ServerConnection.serverApi == null || !ServerConnection.serverApi.isConnected, 3);
			BundleManager.Init();
			DB.Cars.Car.PreparePaintsAndShaders();
			string id = Guid.NewGuid().ToString("N");
			string loaded = null;
			ProfileMeneger.ActivateProfile(new AuthResult(AuthType.local, "online-" + id, id, "local_player"), (message, param) =>
			{
				if (message == "loaded") loaded = param.ToString();
			});
			Assert.Equal("success", loaded);
			Assert.False(ConenctionMetaData.isSessionDataAvailable);
		}

		/// <summary>What the garage's online toolkit does when it opens (OnlineToolkit.PrepareConnection).</summary>
		static void Connect()
		{
			ServerConnection.Init();
			NetworkPlayer.Init();
			ServerConnection.PrepareConenction();
		}

		static void Disconnect(OnlineServer server)
		{
			server.Stop();
			Assert.True(Pump(() => ServerConnection.serverApi == null, 3), "the client sees the server go");
		}

		[Fact]
		public void GameClientBeginsSessionAndGetsInitData()
		{
			ActivateNewLocalProfile();
			using (OnlineServer server = OnlineServer.FromSetting())
			{
				server.MaxTickets = 6;
				server.TicketRestoreInterval = 300;
				server.Start();

				var sessions = new List<SessionRequestResult>();
				Dictionary<string, object> initData = null;
				Action<SessionRequestResult, SessionData> onSession = (result, data) => sessions.Add(result);
				Action<Dictionary<string, object>> onInit = data => initData = data;
				ServerConnection.onSessionDataReady += onSession;
				ServerConnection.onInitDataReady += onInit;
				try
				{
					Connect();
					Assert.True(Pump(() => initData != null), "init data within 5 s");
				}
				finally
				{
					ServerConnection.onSessionDataReady -= onSession;
					ServerConnection.onInitDataReady -= onInit;
				}

				// an anonymous session (a local profile), kept for the next connection
				Assert.Equal(new[] { SessionRequestResult.ok }, sessions);
				Assert.True(ConenctionMetaData.isSessionDataAvailable);
				Assert.Equal(ConnectionState.ready, ServerConnection.connectionState);
				int[] summary = server.GetPlayerSummary((ulong)NetworkPlayer.playerId);
				Assert.NotNull(summary);

				Assert.Equal(6, NetworkPlayer.tickets);
				Assert.Equal(6, NetworkPlayer.maxTickets);
				Assert.Equal(300, NetworkPlayer.ticketRestoreInterval);
				Assert.Equal(summary[0], NetworkPlayer.rating);
				Assert.InRange(ServerConnection.serverTime - server.ServerTime, -2, 2);

				Disconnect(server);
				Assert.Equal(ConnectionState.notConencted, ServerConnection.connectionState);
			}
		}

		[Fact]
		public void SessionIsContinuedWithTheStoredKeyAfterTheConnectionBreaks()
		{
			ActivateNewLocalProfile();
			using (OnlineServer server = OnlineServer.FromSetting())
			{
				server.Start();
				int ready = 0;
				Action<Dictionary<string, object>> onInit = data => ready++;
				var sessions = new List<SessionRequestResult>();
				Action<SessionRequestResult, SessionData> onSession = (result, data) => sessions.Add(result);
				ServerConnection.onInitDataReady += onInit;
				ServerConnection.onSessionDataReady += onSession;
				try
				{
					Connect();
					Assert.True(Pump(() => ready == 1));
					int firstId = NetworkPlayer.playerId;

					server.CloseConnections();
					Assert.True(Pump(() => ServerConnection.serverApi == null, 3), "the broken connection is dropped");

					Connect();
					Assert.True(Pump(() => ready == 2), "init data again");
					// the stored key signs the server's check code: the same player, no new one
					Assert.Equal(new[] { SessionRequestResult.ok, SessionRequestResult.updated }, sessions);
					Assert.Equal(firstId, NetworkPlayer.playerId);
				}
				finally
				{
					ServerConnection.onInitDataReady -= onInit;
					ServerConnection.onSessionDataReady -= onSession;
				}
				Disconnect(server);
			}
		}

		[Fact]
		public void NoServerBreaksTheConnection()
		{
			ActivateNewLocalProfile();
			var states = new List<ConnectionState>();
			Action<ConnectionState> onState = state => { lock (states) states.Add(state); };
			ServerConnection.onConenctionStateChanged += onState;
			try
			{
				// nothing listens on the port of the setting
				Connect();
				Assert.True(Pump(() => ServerConnection.serverApi == null, 3), "a refused connection is dropped");
			}
			finally
			{
				ServerConnection.onConenctionStateChanged -= onState;
			}
			Assert.Equal(ConnectionState.notConencted, ServerConnection.connectionState);
			Assert.DoesNotContain(ConnectionState.connected, states);
		}

		/// <summary>
		/// The framing of ServerAPI against a bare socket: a request goes out as JSON with two zero
		/// bytes, and two messages written at once (the reply and a message of events) are both read.
		/// </summary>
		[Fact]
		public void RequestAndTwoRepliesInOneReadRoundTrip()
		{
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			ServerAPI previous = ServerAPI.instance;
			try
			{
				var config = new ServerAPI_Config();
				config.serverAddress = IPAddress.Loopback;
				config.port = ((IPEndPoint)listener.LocalEndpoint).Port;
				var api = new ServerAPI(config);
				bool connected = false;
				api.onConnected += success => connected = success;
				api.BindAndConnect();
				using (TcpClient server = listener.AcceptTcpClient())
				{
					Assert.True(Pump(() => connected, 3));
					int answered = -1;
					Dictionary<string, object> eventParams = null;
					api.RegisterEventHandler("player.ticketsChanged", p => eventParams = p);
					api.Execute("player.ping", new RequestParams("count", 2)).callback += (request, responce) => answered = responce.data.GetInt("serverTime");
					Pump(() => false, 0.1);	// the send goes out after the frame

					NetworkStream stream = server.GetStream();
					stream.ReadTimeout = 3000;
					var splitter = new ApiMessageSplitter();
					var buffer = new byte[4096];
					List<string> received = new List<string>();
					while (received.Count == 0)
					{
						int read = stream.Read(buffer, 0, buffer.Length);
						Assert.True(read > 0);
						received.AddRange(splitter.Push(buffer, read));
					}
					var root = System.Text.Json.Nodes.JsonNode.Parse(received[0]);
					Assert.Equal("player.ping", (string)root["request"]["method"]);
					Assert.Equal("2", (string)root["request"]["params"]["count"]);
					string id = (string)root["request"]["id"];

					byte[] reply = ApiFraming.Frame("{\"reqId\":" + id + ",\"status\":{\"code\":0,\"error\":\"\"},\"responce\":{\"serverTime\":1234},\"events\":[]}");
					byte[] push = ApiFraming.Frame("{\"reqId\":-1,\"events\":[{\"id\":1,\"name\":\"player.ticketsChanged\",\"params\":{\"tickets\":3}}]}");
					byte[] both = new byte[reply.Length + push.Length];
					Buffer.BlockCopy(reply, 0, both, 0, reply.Length);
					Buffer.BlockCopy(push, 0, both, reply.Length, push.Length);
					stream.Write(both, 0, both.Length);

					Assert.True(Pump(() => answered >= 0 && eventParams != null, 3));
					Assert.Equal(1234, answered);
					Assert.Equal(3, eventParams.GetInt("tickets"));
				}
				// the server closing its side breaks the connection
				Assert.True(Pump(() => !api.isConnected, 3));
			}
			finally
			{
				listener.Stop();
				ServerAPI.instance = previous;
			}
		}

		/// <summary>
		/// The other player, a bare client of the server API speaking its protocol (framed JSON,
		/// requests signed with the session key), that records the messages it gets.
		/// </summary>
		sealed class Peer : IDisposable
		{
			readonly TcpClient client = new TcpClient();
			readonly ApiMessageSplitter splitter = new ApiMessageSplitter();
			readonly List<System.Text.Json.Nodes.JsonObject> messages = new List<System.Text.Json.Nodes.JsonObject>();
			ulong userID, requestID;
			byte[] key;

			public Peer(int port)
			{
				client.Connect(IPAddress.Loopback, port);
				new Thread(() =>
				{
					var buffer = new byte[4096];
					try
					{
						int read;
						while ((read = client.GetStream().Read(buffer, 0, buffer.Length)) > 0)
							foreach (string m in splitter.Push(buffer, read))
								lock (messages) messages.Add((System.Text.Json.Nodes.JsonObject)System.Text.Json.Nodes.JsonNode.Parse(m));
					}
					catch (Exception) { }
				}) { IsBackground = true }.Start();
			}

			public System.Text.Json.Nodes.JsonObject Call(string method, string parameters)
			{
				ulong rid = requestID++;
				ulong sig = SessionSign.Compute(userID, key, rid);
				string json = "{\"request\":{\"method\":\"" + method + "\",\"id\":\"" + rid + "\",\"params\":" + parameters + "},"
					+ "\"credentials\":{\"userId\":" + userID + ",\"sig\":" + sig + ",\"rid\":" + rid + "}}";
				byte[] framed = ApiFraming.Frame(json);
				client.GetStream().Write(framed, 0, framed.Length);
				System.Text.Json.Nodes.JsonObject reply = null;
				Assert.True(SpinWait.SpinUntil(() => (reply = Find(m => (int)m["reqId"] == (int)rid)) != null, 3000), method + " answered");
				return reply;
			}

			public void BeginSession()
			{
				var data = Call("player.GetSessionData", "{\"method\":\"1\",\"platform\":\"android\"}")["responce"];
				userID = (ulong)data["userID"];
				requestID = (ulong)data["requestID"];
				key = ApiFraming.Utf8NoBom.GetBytes((string)data["secureCode"]);
			}

			/// <summary>The parameters of the first server event of this name, null while none came.</summary>
			public System.Text.Json.Nodes.JsonNode Event(string name)
			{
				lock (messages)
					foreach (var m in messages)
						foreach (var e in m["events"]?.AsArray() ?? new System.Text.Json.Nodes.JsonArray())
							if ((string)e["name"] == name) return e["params"];
				return null;
			}

			System.Text.Json.Nodes.JsonObject Find(Func<System.Text.Json.Nodes.JsonObject, bool> test)
			{
				lock (messages)
					foreach (var m in messages)
						if (test(m)) return m;
				return null;
			}

			public void Dispose() { client.Close(); }
		}

		[Fact]
		public void TwoPlayersAreMatchedAndTheRaceBegins()
		{
			ActivateNewLocalProfile();
			var definition = DB.Cars.CarDefenition.ParceInstanceDefinitionFromResource("carsInstance/dealer/a.toyota");
			DB.Cars.Car.selected = new DB.Cars.Car(definition, null);
			using (OnlineServer server = OnlineServer.FromSetting())
			{
				server.ClaimAcceptDelay = 0.1;
				server.RaceBeginDelay = 0.1;
				server.Start();

				bool? claimCreated = null;
				ClimeAcceptData? accepted = null;
				RaceBeginData? begun = null;
				bool? raceServerConnected = null;
				var chunkTypes = new List<int>();
				Action<bool> onClaim = ok => claimCreated = ok;
				Action<ClimeAcceptData> onAccepted = data => accepted = data;
				Action<RaceBeginData> onBegun = data =>
				{
					begun = data;
					// hooked before the connect, which starts after this update, as OnlineLobby does
					data.liveConnection.onConnected += ok => raceServerConnected = ok;
					data.liveConnection.onCustomChankReceived += chunk => chunkTypes.Add(chunk.chankType);
				};
				NetworkPlayer.onClimeCreated += onClaim;
				NetworkPlayer.onClimeAccepted += onAccepted;
				NetworkPlayer.onRaceBeginned += onBegun;
				try
				{
					Connect();
					Assert.True(Pump(() => ServerConnection.connectionState == ConnectionState.ready));
					NetworkPlayer.CreateRaceClaim();
					Assert.True(Pump(() => claimCreated != null));
					Assert.True(claimCreated);
					Assert.Equal(1, server.WaitingClaims);

					using (Peer peer = new Peer(server.TcpPort))
					{
						peer.BeginSession();
						var join = peer.Call("lobby.join", "{\"carDef\":{\"model\":1,\"stats\":{\"drag\":[12.5]}},\"player\":{\"name\":\"Rival\"}}");
						Assert.Equal(0, (int)join["status"]["code"]);

						Assert.True(Pump(() => begun != null), "race begun");
						// the game's player claimed first: index 0, the rival's claim is the opponent's
						Assert.Equal(0, accepted.Value.playerIndex);
						Assert.Equal("Rival", accepted.Value.opponentClime.GetString("playerName"));
						Assert.Equal(definition.model, accepted.Value.playerClime.GetJSON("car").GetInt("model"));
						Assert.Equal(1, peer.Event("race.raceBeginned")["race"]["clientIndex"].GetValue<int>());
						Assert.Equal(begun.Value.raceData.raceID, peer.Event("race.raceBeginned")["race"]["id"].GetValue<int>());
						Assert.Equal(server.MaxTickets - 1, NetworkPlayer.tickets);

						// the race server knows the player by the session's user id and gives it a client id
						Assert.True(Pump(() => raceServerConnected != null), "race server answered");
						Assert.True(raceServerConnected);
						Assert.True(Pump(() => chunkTypes.Contains(101)), "the race's state snapshots arrive");
					}
				}
				finally
				{
					NetworkPlayer.onClimeCreated -= onClaim;
					NetworkPlayer.onClimeAccepted -= onAccepted;
					NetworkPlayer.onRaceBeginned -= onBegun;
					DB.Race.Online.RaceServerConnection.ReleaseLiveConnection();
				}
				Disconnect(server);
			}
		}
	}
}
