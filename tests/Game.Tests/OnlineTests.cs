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
		/// A new local profile (its new save holds no server session) activated after the start, as
		/// ProfileSelect does; and a connection left from an earlier test has seen its server go.
		/// </summary>
		static Player.Host ActivateNewLocalProfile()
		{
			Pump(() => ServerConnection.serverApi == null || !ServerConnection.serverApi.isConnected, 3);
			Player.Host host = GameRun.AtProfileSelect();
			GameRun.NewProfile();
			Assert.False(ConenctionMetaData.isSessionDataAvailable);
			return host;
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
			// a restart with no connection made lets the start's client go, as a fresh start has none
			GameRun.AtProfileSelect();
			ServerAPI unconnected = ServerConnection.serverApi;
			ActivateNewLocalProfile();
			Assert.NotSame(unconnected, ServerConnection.serverApi);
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

		/// <summary>A stored session that a new server does not know: its check code is refused, and a new session begins.</summary>
		[Fact]
		public void UnknownStoredSessionBeginsANewOne()
		{
			ActivateNewLocalProfile();
			var sessions = new List<SessionRequestResult>();
			Action<SessionRequestResult, SessionData> onSession = (result, data) => sessions.Add(result);
			ServerConnection.onSessionDataReady += onSession;
			try
			{
				using (OnlineServer first = StartServer())
				{
					Connect();
					Assert.True(Pump(() => sessions.Count == 1));
					Disconnect(first);
				}
				using (OnlineServer second = StartServer())
				{
					Connect();
					Assert.True(Pump(() => sessions.Count == 3), "a new session after the refused one");
					Assert.Equal(new[] { SessionRequestResult.ok, SessionRequestResult.userNotExists, SessionRequestResult.ok }, sessions);
					Disconnect(second);
				}
			}
			finally
			{
				ServerConnection.onSessionDataReady -= onSession;
			}
		}

		/// <summary>
		/// With no server (a port nothing listens on) the garage's online toolkit is refused: the
		/// connection error popup opens, and its OK takes the toolkit off the garage.
		/// </summary>
		[Fact]
		public void NoServerShowsTheConnectionErrorAndClosesTheToolkit()
		{
			GarageWithOnline();
			var states = new List<ConnectionState>();
			Action<ConnectionState> onState = state => { lock (states) states.Add(state); };
			ServerConnection.onConenctionStateChanged += onState;
			TcpListener closed = new TcpListener(IPAddress.Loopback, 0);
			closed.Start();
			int port = ((IPEndPoint)closed.LocalEndpoint).Port;
			closed.Stop();
			PointClientAt("127.0.0.1:" + port);
			try
			{
				GameRun.Tap(GameRun.Find("OnlineButton"));
				Assert.True(FramesUntil(() => GameRun.Find("MessageBox") != null, 5), "the connection error");
				GameRun.FramesUntil(() => false, 30);
				Assert.Null(ServerConnection.serverApi);
				Assert.NotNull(GameRun.Find("Rect OnlineTK"));
				GameRun.Tap(GameRun.Find("NotificationButtonBlue"));
				Assert.True(GameRun.FramesUntil(() => GameRun.Find("Rect OnlineTK") == null, 60), "the toolkit closes");
			}
			finally
			{
				ServerConnection.onConenctionStateChanged -= onState;
				System.Environment.SetEnvironmentVariable(OnlineServer.AddressVariable, "127.0.0.1:4091");
				GameRun.ClearScreens();
			}
			Assert.Equal(ConnectionState.notConencted, ServerConnection.connectionState);
			Assert.DoesNotContain(ConnectionState.connected, states);
		}

		/// <summary>
		/// The server stops while the lobby waits for a rival: the connection error popup opens;
		/// after its OK the lobby's CANCEL leaves at once (the broken connection let its API go),
		/// back to the garage.
		/// </summary>
		[Fact]
		public void ServerStoppedInTheLobbyShowsTheErrorAndCancelLeaves()
		{
			GarageWithOnline();
			using (OnlineServer server = StartServer())
			{
				try
				{
					OpenOnlineToolkit();
					GameRun.Tap(GameRun.Find("BeginOnlineRaceButton"));
					Assert.True(FramesUntil(() => LanteTra.Environment.current is DB.Environments.OnlineLobby, 10), "the claim opens the lobby");
					GameRun.FramesUntil(() => false, 60);
					server.Stop();
					Assert.True(FramesUntil(() => GameRun.Find("MessageBox") != null, 5), "the connection error");
					GameRun.FramesUntil(() => false, 30);
					GameRun.Tap(OnScreen("NotificationButtonBlue")[0]);	// the popup's OK, above the lobby's CANCEL
					GameRun.FramesUntil(() => false, 30);
					GameRun.Tap(OnScreen("NotificationButtonBlue")[0]);	// CANCEL
					Assert.True(GameRun.FramesUntil(() => LanteTra.Environment.current is DB.Environments.OwnerGarage, 60), "back in the garage");
				}
				finally
				{
					System.Environment.SetEnvironmentVariable(OnlineServer.AddressVariable, "127.0.0.1:4091");
				}
			}
			GameRun.ClearScreens();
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

		/// <summary>A player name with quotes and a backslash goes out in the request's JSON as the same text.</summary>
		[Fact]
		public void ParamTextWithQuotesAndBackslashIsSentAsValidJson()
		{
			const string name = "Max \"Turbo\" \\o/";
			var request = new Request("lobby.join", 0, 1, new[] { new RequestParams("player", new RequestParams("name", name)) });
			var json = new System.Text.StringBuilder("{");
			request.CreateJSON(json);
			json.Append('}');

			var root = System.Text.Json.Nodes.JsonNode.Parse(json.ToString());
			Assert.Equal(name, (string)root["params"]["player"]["name"]);
			Assert.Equal("lobby.join", (string)root["method"]);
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

						// the rival joins the race server and drives on its own thread; the game's side
						// sends a control datagram a frame each, until both have seen the end
						using (RivalDriver rival = new RivalDriver(peer, 10))
						{
							var controls = new DB.Race.Online.RequestBufferWriter(16);
							Stopwatch go = null;
							Assert.True(Pump(() =>
							{
								int stage = stages[stages.Count - 1];
								if (stage == (int)DB.Race.RaceState.inProgress && go == null) go = Stopwatch.StartNew();
								WriteControls(controls, stage, go == null ? 0 : go.Elapsed.TotalSeconds * 10);
								begun.Value.liveConnection.SendRequest(DB.Race.Online.RequestCode.controllState, controls);
								return gameWinners != null && rival.winners != null;
							}, 8), "the race ends for both");
							Assert.Equal(gameWinners, rival.winners);
						}

						// both see the same winner: the faster car, the game's player
						Assert.Equal(new[] { 1, 0 }, gameWinners);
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

		/// <summary>The Player's frames, a few milliseconds apart (the server keeps real time), until done() or the time limit.</summary>
		static bool FramesUntil(Func<bool> done, double seconds)
		{
			Stopwatch clock = Stopwatch.StartNew();
			while (!done())
			{
				if (clock.Elapsed.TotalSeconds > seconds) return false;
				GameRun.FramesUntil(() => false, 1);
				Thread.Sleep(3);
			}
			return true;
		}

		/// <summary>
		/// A new game's garage with its first car, the training's windows closed, and the online
		/// section open as the third ladder step opens it (GloabelTrainingScript).
		/// </summary>
		static Player.Host GarageWithOnline()
		{
			Player.Host host = ActivateNewLocalProfile();
			DB.Cars.Car.AddToOwning(new DB.Cars.Car(DB.Cars.CarDefenition.ParceInstanceDefinitionFromResource("carsInstance/dealer/a.cobalt", null, -1), null));
			DB.Environments.OwnerGarage.LoadGarage(null);
			Assert.True(GameRun.FramesUntil(() => LanteTra.Environment.current is DB.Environments.OwnerGarage && GameRun.Find("OnlineButton") != null, 600));
			GameRun.FramesUntil(() => false, 60);
			for (int i = 0; i < 5 && GameRun.Find("ActionButton") != null; i++)
			{
				GameRun.Tap(GameRun.Find("ActionButton"));
				GameRun.FramesUntil(() => false, 60);
			}
			DB.Progress.GameProgress.SetFlag(DB.Progress.ProgressFlag.partition_available_online);
			DB.GUI.Garage.GarageMainMenu.current.EnableAvailableButton();
			return host;
		}

		/// <summary>The garage's online button, then frames until the toolkit has connected and shows its menus.</summary>
		static void OpenOnlineToolkit()
		{
			GameRun.Tap(GameRun.Find("OnlineButton"));
			Assert.True(FramesUntil(() => GameRun.Find("BeginOnlineRaceButton") != null, 10), "the toolkit connects");
			GameRun.FramesUntil(() => false, 30);
		}

		/// <summary>
		/// Back until the online toolkit is closed, as a player leaves it (a restart would leave an
		/// open toolkit's handlers on the static events).
		/// </summary>
		static void LeaveOnlineToolkit(Player.Host host)
		{
			for (int i = 0; i < 4 && GameRun.Find("Rect OnlineTK") != null; i++)
			{
				host.Back();
				GameRun.FramesUntil(() => false, 30);
			}
		}

		/// <summary>The active GameObjects of that name on the screen, top to bottom, then left to right.</summary>
		static List<UnityEngine.GameObject> OnScreen(string name)
		{
			var found = new List<UnityEngine.GameObject>();
			foreach (var go in UnityEngine.GameObject.live)
				if (go.name == name && go.activeInHierarchy && Player.Host.ScreenRect(go) != null) found.Add(go);
			found.Sort((a, b) =>
			{
				UnityEngine.Rect ra = Player.Host.ScreenRect(a).Value, rb = Player.Host.ScreenRect(b).Value;
				return ra.y != rb.y ? rb.y.CompareTo(ra.y) : ra.x.CompareTo(rb.x);
			});
			return found;
		}

		/// <summary>
		/// A team slot of the online toolkit opens the team window; the mechanic's (third) "buy"
		/// opens its hire panel, and a day for 100 gold hires it once the server confirms; the hire
		/// lapses when the server's day (2 s here) has passed. The organizer's week (500) with the
		/// gold left opens the gold popup and hires nothing; the popup keeps the taps on it from the
		/// panel behind it, which stays open: its text does nothing, its cross (drawn over its
		/// header) closes it.
		/// </summary>
		[Fact]
		public void HiringAnEmployeeForGoldLastsItsPeriod()
		{
			Player.Host host = GarageWithOnline();
			using (OnlineServer server = StartServer())
			{
				try
				{
					server.DaySeconds = 2;
					OpenOnlineToolkit();
					DB.Progress.PlayerState.AddGold(150 - DB.Progress.PlayerState.gold);
					GameRun.Tap(OnScreen("TeammateSlot")[0]);
					GameRun.FramesUntil(() => false, 30);
					GameRun.Tap(OnScreen("Button")[2]);
					GameRun.FramesUntil(() => false, 30);
					GameRun.Tap(OnScreen("BuyButtonGold")[0]);
					var mechanic = DB.Online.Employee.Get(EmployeeID.mechanic);
					Assert.True(FramesUntil(() => mechanic.available, 5), "hired");
					Assert.Equal(50, DB.Progress.PlayerState.gold);
					Assert.InRange(mechanic.expireTime - ServerConnection.serverTime, 1, 2);
					Assert.True(FramesUntil(() => !mechanic.available, 4), "the day lapses");

					GameRun.Tap(OnScreen("Button")[4]);
					GameRun.FramesUntil(() => false, 30);
					GameRun.Tap(OnScreen("BuyButtonGold")[1]);
					Assert.True(GameRun.FramesUntil(() => GameRun.Find("NeedMoreGold") != null, 30), "the gold popup");
					Assert.Equal(50, DB.Progress.PlayerState.gold);
					// its window's container: the cross, the picture, the text, the buttons
					UnityEngine.Transform container = GameRun.Find("NeedMoreGold").transform.GetChild(0).GetChild(1);
					GameRun.Tap(container.GetChild(2).gameObject);
					GameRun.FramesUntil(() => false, 30);
					GameRun.Tap(container.GetChild(0).gameObject);
					Assert.True(GameRun.FramesUntil(() => GameRun.Find("NeedMoreGold") == null, 30), "the cross closes the popup");
					Assert.NotNull(GameRun.Find("BuyPanel"));
				}
				finally
				{
					LeaveOnlineToolkit(host);
				}
				Disconnect(server);
			}
			GameRun.ClearScreens();
		}

		/// <summary>
		/// The GUI path: the garage's online button opens the online toolkit, which connects; its
		/// start button claims a race and opens the lobby; the rival's claim matches it, the lobby
		/// pushes the online race, and the race's end (the rival, the faster car, wins for both)
		/// taps back to the garage.
		/// </summary>
		[Fact]
		public void GarageOnlineButtonOpensTheLobbyWhoseRaceEndsBackInTheGarage()
		{
			Player.Host host = GarageWithOnline();
			DB.Events.Race_Ending ended = null;
			Action<DB.Events.Race_Ending> onEnded = e => ended = e;
			DB.Events.Manager.onRaceEnded += onEnded;
			using (OnlineServer server = StartServer(10))
			using (Peer peer = new Peer(server.TcpPort))
			{
				try
				{
					OpenOnlineToolkit();
					GameRun.Tap(GameRun.Find("BeginOnlineRaceButton"));
					Assert.True(FramesUntil(() => LanteTra.Environment.current is DB.Environments.OnlineLobby, 10), "the claim opens the lobby");

					peer.BeginSession();
					peer.Call("lobby.join", "{\"carDef\":{\"model\":1,\"stats\":{\"drag\":[12]}},\"player\":{\"name\":\"Rival\"}}");
					Assert.True(FramesUntil(() => LanteTra.Environment.current is DB.Environments.Races.OnlineDrag, 20), "the match pushes the race");
					using (RivalDriver rival = new RivalDriver(peer, 10))
					{
						Assert.True(FramesUntil(() => ended != null && rival.winners != null, 30), "the race ends for both");
						Assert.Equal(new[] { 0, 1 }, rival.winners);
						Assert.False(ended.state.winner);
					}
					// the result screens go on by taps on their "tap to continue"
					for (int i = 0; i < 5 && !(LanteTra.Environment.current is DB.Environments.OwnerGarage); i++)
					{
						GameRun.FramesUntil(() => false, 120);
						host.Tap(640, 60);
					}
					Assert.True(GameRun.FramesUntil(() => LanteTra.Environment.current is DB.Environments.OwnerGarage, 60), "back in the garage");
					Assert.NotNull(GameRun.Find("BeginOnlineRaceButton"));
				}
				finally
				{
					DB.Events.Manager.onRaceEnded -= onEnded;
					LeaveOnlineToolkit(host);
				}
				Disconnect(server);
			}
			GameRun.ClearScreens();
		}

		/// <summary>
		/// The race server never answers (the race's address leads to a socket that reads nothing):
		/// after its tries the lobby's status shows the failure, not the connecting text, and the lobby
		/// goes back to the garage by itself.
		/// </summary>
		[Fact]
		public void RaceServerThatNeverAnswersShowsTheFailure()
		{
			Player.Host host = GarageWithOnline();
			using (var silent = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
			using (OnlineServer server = StartServer(10))
			using (Peer peer = new Peer(server.TcpPort))
			{
				Action<RaceBeginData> nowhere = race => race.liveConnection.SetConnectionData(IPAddress.Loopback, ((IPEndPoint)silent.Client.LocalEndPoint).Port);
				NetworkPlayer.onRaceBeginned += nowhere;
				string shown = null;
				try
				{
					OpenOnlineToolkit();
					GameRun.Tap(GameRun.Find("BeginOnlineRaceButton"));
					Assert.True(FramesUntil(() => LanteTra.Environment.current is DB.Environments.OnlineLobby, 10), "the claim opens the lobby");
					var status = ((DB.GUI.Controllers.OnlineLobbyGUI)LanteTra.Environment.current.gui).connectionStatus;
					peer.BeginSession();
					peer.Call("lobby.join", "{\"carDef\":{\"model\":1,\"stats\":{\"drag\":[12]}},\"player\":{\"name\":\"Rival\"}}");
					Assert.True(FramesUntil(() =>
					{
						status.EachChildren(e => { if (e is LanteTra.UI.Label label) shown = label.text; }, true);
						return shown == Localization.GetString("popup.connectionError.text") || status.removed;
					}, 30), "the failure or the lobby's end");
					Assert.Equal(Localization.GetString("popup.connectionError.text"), shown);
					Assert.True(GameRun.FramesUntil(() => LanteTra.Environment.current is DB.Environments.OwnerGarage, 150), "back in the garage");
				}
				finally
				{
					NetworkPlayer.onRaceBeginned -= nowhere;
					LeaveOnlineToolkit(host);
				}
				Disconnect(server);
			}
			GameRun.ClearScreens();
		}

		/// <summary>
		/// The rival's race client on a thread of its own: it joins the race server the race event
		/// names, sends its controls with each snapshot (or 50 ms without one) as the stages go by
		/// (WriteControls), and keeps the winner flags of the end.
		/// </summary>
		sealed class RivalDriver : IDisposable
		{
			readonly UdpClient udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
			volatile bool stop;
			public volatile int[] winners;

			public RivalDriver(Peer peer, double timeScale)
			{
				var beginned = peer.Event("race.raceBeginned");
				var server = new IPEndPoint(IPAddress.Parse((string)beginned["serverInfo"]["address"]), (int)beginned["serverInfo"]["listenPort"]);
				byte[] authorization = new byte[8];
				BitConverter.GetBytes((int)beginned["race"]["id"]).CopyTo(authorization, 0);
				BitConverter.GetBytes((int)peer.UserID).CopyTo(authorization, 4);
				udp.Client.ReceiveTimeout = 50;
				new Thread(() =>
				{
					IPEndPoint from = null;
					int clientID = -1, stage = 0;
					var controls = new DB.Race.Online.RequestBufferWriter(16);
					Stopwatch go = null;
					try
					{
						while (!stop && winners == null)
						{
							if (clientID < 0) udp.Send(RaceRequest.Build(RaceRequestCode.autorization, 0, authorization), server);
							else
							{
								WriteControls(controls, stage, go == null ? 0 : go.Elapsed.TotalSeconds * timeScale);
								udp.Send(RaceRequest.Build(RaceRequestCode.controllState, clientID, controls.rawBuffer.AsSpan(0, controls.length).ToArray()), server);
							}
							byte[] d;
							try { d = udp.Receive(ref from); }
							catch (SocketException) { continue; }	// no datagram within 50 ms
							for (int i = 0; i + 3 < d.Length; i += d[i + 1] | (d[i + 2] << 8))
							{
								if (d[i] == (byte)RaceChunkType.credentials) clientID = d[i + 3] | (d[i + 4] << 8);
								if (d[i] != (byte)RaceChunkType.stateSnapshot) continue;
								stage = d[i + 3];
								if (stage == (int)RaceStage.inProgress && go == null) go = Stopwatch.StartNew();
								if (stage == (int)RaceStage.ended) winners = new int[] { d[i + 3 + 6], d[i + 3 + 30] };
							}
						}
					}
					catch (ObjectDisposedException) { }	// disposed at the end of the test
				}) { IsBackground = true }.Start();
			}

			public void Dispose()
			{
				stop = true;
				udp.Close();
			}
		}
	}
}
