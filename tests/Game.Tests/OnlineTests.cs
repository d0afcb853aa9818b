using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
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
	/// stand-in, started in this process on a free port that GAME_SERVER_ADDRESS names
	/// (ServerConnection.Init reads it). The client runs on the game's update cycle, pumped here as
	/// the engine would, a frame every few milliseconds, within a time limit.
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

		/// <summary>
		/// A server on a free port (other test runs on this machine may hold the usual one), and
		/// the setting pointed at it. ServerConnection.Init reads the setting when it builds its
		/// ServerAPI; one built earlier (by the start) and never connected is let go, as a broken
		/// connection lets it go, so Init builds the next one for this address.
		/// </summary>
		static OnlineServer StartServer(double timeScale = 1)
		{
			OnlineServer server = new OnlineServer();
			server.TimeScale = timeScale;
			server.Start();
			PointClientAt(server.Address);
			return server;
		}

		static void PointClientAt(string address)
		{
			System.Environment.SetEnvironmentVariable(OnlineServer.AddressVariable, address);
			if (ServerConnection.serverApi != null && !ServerConnection.serverApi.isConnected)
				ServerConnection.serverApi = null;
		}

		static void Disconnect(OnlineServer server)
		{
			server.Stop();
			Assert.True(Pump(() => ServerConnection.serverApi == null, 3), "the client sees the server go");
			AfterBreak();
			System.Environment.SetEnvironmentVariable(OnlineServer.AddressVariable, "127.0.0.1:4091");
		}

		/// <summary>A broken connection shows its error popup after the next update: that update runs within the test.</summary>
		static void AfterBreak()
		{
			LanteTra.Application.UpdateCycle(FrameTime);
			LanteTra.Application.UpdateCycle(FrameTime);
		}

		[Fact]
		public void GameClientBeginsSessionAndGetsInitData()
		{
			ActivateNewLocalProfile();
			using (OnlineServer server = StartServer())
			{
				server.MaxTickets = 6;
				server.TicketRestoreInterval = 300;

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
			using (OnlineServer server = StartServer())
			{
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
					AfterBreak();

					Connect();
					Assert.True(Pump(() => ready == 2), "init data again");
					// the stored key signs the server's check code: the same player, no new one
					Assert.Equal(new[] { SessionRequestResult.ok, SessionRequestResult.updated }, sessions);
					Assert.Equal(firstId, NetworkPlayer.playerId);

					// a restart of the game releases the connection; the restarted game connects anew
					ServerConnection.Release();
					Assert.Null(ServerConnection.serverApi);
					Connect();
					Assert.True(Pump(() => ready == 3), "init data after the restart");
					Assert.Equal(SessionRequestResult.updated, sessions[2]);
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
			// a port nothing listens on
			TcpListener closed = new TcpListener(IPAddress.Loopback, 0);
			closed.Start();
			int port = ((IPEndPoint)closed.LocalEndpoint).Port;
			closed.Stop();
			PointClientAt("127.0.0.1:" + port);
			try
			{
				Connect();
				Assert.True(Pump(() => ServerConnection.serverApi == null, 3), "a refused connection is dropped");
				AfterBreak();
			}
			finally
			{
				ServerConnection.onConenctionStateChanged -= onState;
				System.Environment.SetEnvironmentVariable(OnlineServer.AddressVariable, "127.0.0.1:4091");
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

			/// <summary>The parameters of the first server event of this name, waited for up to 3 s.</summary>
			public System.Text.Json.Nodes.JsonNode Event(string name)
			{
				System.Text.Json.Nodes.JsonNode found = null;
				Assert.True(SpinWait.SpinUntil(() => (found = FindEvent(name)) != null, 3000), name + " came");
				return found;
			}

			System.Text.Json.Nodes.JsonNode FindEvent(string name)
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

			public ulong UserID { get { return userID; } }

			public void Dispose() { client.Close(); }
		}

		/// <summary>The winner flags of both members in an ended-stage snapshot, read after its stage byte.</summary>
		static int[] ReadWinners(DB.Race.Online.Chank chunk)
		{
			chunk.ReadInt24();	// time in the stage
			int[] winners = new int[2];
			for (int i = 0; i < 2; i++)
			{
				chunk.ReadByte();	// a result record follows
				chunk.ReadByte();	// finished
				winners[i] = chunk.ReadByte();
				for (int k = 0; k < 3 + 6 * 3; k++) chunk.ReadByte();	// shifting, start tier, six times and speeds
			}
			return winners;
		}

		/// <summary>
		/// The control state a driver sends each frame, as Drag_Online writes it: ready flags,
		/// heating in thousandths, gear, throttle 0..255, nitro flags. The driver follows the stage
		/// the snapshots show; in the race it shifts up once a (server) second.
		/// </summary>
		static void WriteControls(DB.Race.Online.RequestBufferWriter writer, int stage, double raceSeconds)
		{
			int ready = stage >= (int)DB.Race.RaceState.startPrepare ? 3 : stage >= (int)DB.Race.RaceState.tireHeating ? 2 : 1;
			bool racing = stage == (int)DB.Race.RaceState.inProgress;
			writer.Clear();
			writer.WriteByte((byte)ready);
			writer.WriteShort((short)(ready >= 2 ? 1000 : -1000));
			writer.WriteByte((byte)(racing ? Math.Min(5, 1 + (int)raceSeconds) : 0));
			writer.WriteByte((byte)(racing ? 255 : 0));
			writer.WriteByte(0);
		}

		[Fact]
		public void TwoPlayersAreMatchedAndRaceToTheSameResult()
		{
			ActivateNewLocalProfile();
			var definition = DB.Cars.CarDefenition.ParceInstanceDefinitionFromResource("carsInstance/dealer/a.toyota");
			DB.Cars.Car selectedBefore = DB.Cars.Car.selected;
			DB.Cars.Car.selected = new DB.Cars.Car(definition, null);
			// the server's clock runs ten times as fast: the race takes a few seconds
			using (OnlineServer server = StartServer(10))
			{
				server.ClaimAcceptDelay = 1;
				server.RaceBeginDelay = 1;

				bool? claimCreated = null;
				ClimeAcceptData? accepted = null;
				RaceBeginData? begun = null;
				bool? raceServerConnected = null;
				var stages = new List<int>();
				int[] gameWinners = null;
				Action<bool> onClaim = ok => claimCreated = ok;
				Action<ClimeAcceptData> onAccepted = data => accepted = data;
				Action<RaceBeginData> onBegun = data =>
				{
					begun = data;
					// hooked before the connect, which starts after this update, as OnlineLobby does
					data.liveConnection.onConnected += ok => raceServerConnected = ok;
					// the race's state snapshots (chunk 101) begin with the stage
					data.liveConnection.onCustomChankReceived += chunk =>
					{
						if (chunk.chankType != 101) return;
						stages.Add(chunk.ReadByte());
						if (stages[stages.Count - 1] == (int)DB.Race.RaceState.ended) gameWinners = ReadWinners(chunk);
					};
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
					using (UdpClient peerUdp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
					{
						peer.BeginSession();
						// the rival's car: a best time of 20 s (the game's car has no times yet: the server takes 14 s)
						var join = peer.Call("lobby.join", "{\"carDef\":{\"model\":1,\"stats\":{\"drag\":[20]}},\"player\":{\"name\":\"Rival\"}}");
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
						Assert.True(Pump(() => stages.Count > 0), "the race's state snapshots arrive");
						Assert.Equal((int)DB.Race.RaceState.waitPlayerConnectiong, stages[0]);

						// the rival joins the race server and reads its snapshots
						var serverInfo = peer.Event("race.raceBeginned")["serverInfo"];
						var raceServer = new IPEndPoint(IPAddress.Parse((string)serverInfo["address"]), (int)serverInfo["listenPort"]);
						byte[] authorization = new byte[8];
						BitConverter.GetBytes(begun.Value.raceData.raceID).CopyTo(authorization, 0);
						BitConverter.GetBytes((int)peer.UserID).CopyTo(authorization, 4);
						peerUdp.Client.ReceiveTimeout = 3000;
						IPEndPoint from = null;
						peerUdp.Send(RaceRequest.Build(RaceRequestCode.autorization, 0, authorization), raceServer);
						byte[] credentials = peerUdp.Receive(ref from);
						Assert.Equal((byte)RaceChunkType.credentials, credentials[0]);
						int peerClientID = credentials[3] | (credentials[4] << 8);
						int[] peerWinners = null;
						Thread reader = new Thread(() =>
						{
							try
							{
								while (peerWinners == null)
								{
									byte[] d = peerUdp.Receive(ref from);
									for (int i = 0; i + 3 < d.Length; i += d[i + 1] | (d[i + 2] << 8))
										if (d[i] == (byte)RaceChunkType.stateSnapshot && d[i + 3] == (byte)RaceStage.ended)
											peerWinners = new int[] { d[i + 3 + 6], d[i + 3 + 30] };
								}
							}
							catch (Exception) { }	// the socket closes at the end of the test
						}) { IsBackground = true };
						reader.Start();

						// both drive, a control datagram a frame each, until both have seen the end
						var controls = new DB.Race.Online.RequestBufferWriter(16);
						Stopwatch go = null;
						Assert.True(Pump(() =>
						{
							int stage = stages[stages.Count - 1];
							if (stage == (int)DB.Race.RaceState.inProgress && go == null) go = Stopwatch.StartNew();
							WriteControls(controls, stage, go == null ? 0 : go.Elapsed.TotalSeconds * 10);
							begun.Value.liveConnection.SendRequest(DB.Race.Online.RequestCode.controllState, controls);
							peerUdp.Send(RaceRequest.Build(RaceRequestCode.controllState, peerClientID, controls.rawBuffer.AsSpan(0, controls.length).ToArray()), raceServer);
							return gameWinners != null && peerWinners != null;
						}, 8), "the race ends for both");

						// both see the same winner: the faster car, the game's player
						Assert.Equal(new[] { 1, 0 }, gameWinners);
						Assert.Equal(gameWinners, peerWinners);
						Assert.True(Pump(() => NetworkPlayer.rating == server.RatingWin), "the new rating reaches the player");
						Assert.Equal(0, server.GetPlayerSummary(peer.UserID)[0]);
					}
				}
				finally
				{
					NetworkPlayer.onClimeCreated -= onClaim;
					NetworkPlayer.onClimeAccepted -= onAccepted;
					NetworkPlayer.onRaceBeginned -= onBegun;
					DB.Race.Online.RaceServerConnection.ReleaseLiveConnection();
					DB.Cars.Car.selected = selectedBefore;
				}
				Disconnect(server);
			}
		}
	}
}
