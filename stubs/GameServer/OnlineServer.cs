// Stands in for the game's server: the server API on TCP (sessions, player data, tickets, employees, lobby and matching) and the race server on UDP, both on 127.0.0.1 only.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

namespace GameServer
{
	/// <summary>
	/// The online game's server. Start() listens on 127.0.0.1 (TCP for the server API, UDP for the
	/// race server); port 0 takes a free port, exposed as TcpPort/UdpPort. Stop() ends every loop.
	/// All state is kept in memory under one lock.
	/// </summary>
	public sealed class OnlineServer : IDisposable
	{
		public const string AddressVariable = "GAME_SERVER_ADDRESS";

		// answers of the session requests (client's SessionRequestResult)
		public const int ResultOk = 0, ResultUnknownMethod = 1, ResultSideAuthFailed = 3, ResultUnknownError = 4,
			ResultExpired = 5, ResultInvalidParams = 6, ResultUserNotExists = 7, ResultAccessDenied = 9;

		public int MaxTickets = 4;
		public int TicketRestoreInterval = 480;
		public int RatingWin = 20, RatingLoss = 10;
		/// <summary>Hire periods (client's EmployeeHirePeriod day = 1, weak = 2; foreaver = 3 is unlimited), seconds.</summary>
		public int DaySeconds = 24 * 3600, WeekSeconds = 7 * 24 * 3600;
		/// <summary>Delay between the second claim and lobby.claimAccepted, and then race.raceBeginned.</summary>
		public double ClaimAcceptDelay = 1.0, RaceBeginDelay = 1.0;
		/// <summary>How fast the lobby and the races run against real time (tests run a whole race in a few seconds with 10); set before Start.</summary>
		public double TimeScale = 1.0;
		/// <summary>Where the server tells what it does (sessions, claims, matches, results); null: silent.</summary>
		public Action<string> Log;

		readonly object sync = new object();
		readonly int requestedTcpPort, requestedUdpPort;
		TcpListener listener;
		UdpClient udp;
		Thread acceptThread, udpThread, tickThread;
		volatile bool running;
		readonly Stopwatch clock = new Stopwatch();
		long serverTimeBase;

		readonly List<ApiConnection> connections = new List<ApiConnection>();
		readonly Dictionary<ulong, PlayerState> players = new Dictionary<ulong, PlayerState>();
		readonly List<Claim> lobby = new List<Claim>();
		readonly List<RaceRoom> races = new List<RaceRoom>();
		readonly Random random = new Random();
		ulong nextUserID = 1000;
		int nextRaceID = 1;
		int nextClientID = 1;

		sealed class Claim
		{
			public PlayerState player;
			public JsonNode carDef;
		}

		public OnlineServer(int tcpPort = 0, int udpPort = 0)
		{
			requestedTcpPort = tcpPort;
			requestedUdpPort = udpPort;
		}

		public static int PortFromSetting()
		{
			string value = Environment.GetEnvironmentVariable(AddressVariable);
			if (string.IsNullOrEmpty(value)) return 0;
			int colon = value.LastIndexOf(':');
			int port;
			if (colon >= 0 && int.TryParse(value.Substring(colon + 1), out port)) return port;
			return 0;
		}

		public int TcpPort { get; private set; }
		public int UdpPort { get; private set; }
		/// <summary>"127.0.0.1:port", the value for GAME_SERVER_ADDRESS.</summary>
		public string Address { get { return "127.0.0.1:" + TcpPort; } }

		/// <summary>Server clock in whole seconds (Unix time), as serverInfo.serverTime and the expiry times use it.</summary>
		public int ServerTime { get { return (int)(serverTimeBase + clock.ElapsedMilliseconds / 1000); } }
		double Now { get { return clock.Elapsed.TotalSeconds * TimeScale; } }

		public void Start()
		{
			if (running) return;
			clock.Restart();
			serverTimeBase = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			listener = new TcpListener(IPAddress.Loopback, requestedTcpPort);
			listener.Start();
			TcpPort = ((IPEndPoint)listener.LocalEndpoint).Port;
			udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, requestedUdpPort));
			UdpPort = ((IPEndPoint)udp.Client.LocalEndPoint).Port;
			try { udp.Client.IOControl(-1744830452 /* SIO_UDP_CONNRESET */, new byte[] { 0 }, null); } catch (Exception) { }
			running = true;
			acceptThread = new Thread(AcceptLoop) { IsBackground = true, Name = "GameServer.Accept" };
			udpThread = new Thread(UdpLoop) { IsBackground = true, Name = "GameServer.Udp" };
			tickThread = new Thread(TickLoop) { IsBackground = true, Name = "GameServer.Tick" };
			acceptThread.Start();
			udpThread.Start();
			tickThread.Start();
		}

		public void Stop()
		{
			if (!running) return;
			running = false;
			try { listener.Stop(); } catch (Exception) { }
			try { udp.Close(); } catch (Exception) { }
			lock (sync)
			{
				foreach (ApiConnection c in connections.ToArray()) c.Close();
				connections.Clear();
				lobby.Clear();
				races.Clear();
			}
			acceptThread.Join(2000);
			udpThread.Join(2000);
			tickThread.Join(2000);
		}

		public void Dispose() { Stop(); }

		#region loops
		void AcceptLoop()
		{
			while (running)
			{
				TcpClient client;
				try { client = listener.AcceptTcpClient(); }
				catch (Exception) { break; }
				ApiConnection connection = new ApiConnection(this, client);
				lock (sync) connections.Add(connection);
				connection.Start();
			}
		}

		void TickLoop()
		{
			while (running)
			{
				lock (sync)
				{
					double now = Now;
					TickLobby(now);
					TickRaces(now);
					foreach (ApiConnection c in connections) c.Flush();
				}
				Thread.Sleep(10);
			}
		}

		void UdpLoop()
		{
			while (running)
			{
				IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
				byte[] data;
				try { data = udp.Receive(ref from); }
				catch (SocketException) { if (running) continue; break; }
				catch (Exception) { break; }
				RaceRequest request;
				if (!RaceRequest.TryParse(data, data.Length, out request)) continue;
				byte[] reply = null;
				lock (sync) reply = HandleRaceRequest(request, from);
				if (reply != null) SendUdp(reply, from);
			}
		}

		void SendUdp(byte[] data, IPEndPoint to)
		{
			try { udp.Send(data, data.Length, to); } catch (Exception) { }
		}
		#endregion

		#region server API
		internal void ConnectionClosed(ApiConnection connection)
		{
			lock (sync)
			{
				connections.Remove(connection);
				if (connection.player != null)
				{
					lobby.RemoveAll(c => c.player == connection.player);
					if (connection.player.connection == connection) connection.player.connection = null;
				}
			}
		}

		internal void HandleMessage(ApiConnection connection, string message)
		{
			JsonObject root;
			try { root = JsonNode.Parse(message) as JsonObject; }
			catch (JsonException) { return; }
			JsonObject request = root?["request"] as JsonObject;
			if (request == null) return;
			string method = Str(request, "method");
			int reqId;
			if (!int.TryParse(Str(request, "id"), out reqId)) return;
			JsonObject parameters = request["params"] as JsonObject ?? new JsonObject();
			JsonObject credentials = root["credentials"] as JsonObject ?? new JsonObject();

			lock (sync)
			{
				try
				{
					Dispatch(connection, method, reqId, parameters, credentials);
				}
				catch (Exception e)
				{
					connection.QueueResponse(reqId, ResultUnknownError, e.Message, null);
				}
			}
		}

		void Dispatch(ApiConnection connection, string method, int reqId, JsonObject p, JsonObject credentials)
		{
			switch (method)
			{
				case "player.GetSessionData": GetSessionData(connection, reqId, p); return;
				case "player.GetSessionCheckCode": GetSessionCheckCode(connection, reqId, credentials); return;
				case "player.ContinueSession": ContinueSession(connection, reqId, p, credentials); return;
			}

			// every other request needs the session of this connection and a valid signature
			PlayerState player = connection.player;
			ulong userId = ULong(credentials, "userId");
			if (player == null || player.userID != userId)
			{
				connection.QueueResponse(reqId, ResultAccessDenied, "no session", null);
				return;
			}
			ulong sig = ULong(credentials, "sig");
			ulong rid = ULong(credentials, "rid");
			if (SessionSign.Compute(player.userID, player.secretKeyData, rid) != sig)
			{
				connection.QueueResponse(reqId, ResultAccessDenied, "wrong signature", null);
				return;
			}

			int now = ServerTime;
			player.RestoreTicketsByTime(now, MaxTickets, TicketRestoreInterval);
			switch (method)
			{
				case "player.ping":
					connection.QueueResponse(reqId, ResultOk, null, new JsonObject { ["serverTime"] = now });
					break;
				case "player.eventProcessed":
					player.maxProcessedEventID = Math.Max(player.maxProcessedEventID, Int(p, "maxProcessedID", -1));
					connection.QueueResponse(reqId, ResultOk, null, null);
					break;
				case "player.getInitInfo":
					connection.QueueResponse(reqId, ResultOk, null, InitInfo(player, now));
					break;
				case "player.RestoreTicket":
					RestoreTicket(connection, player, reqId, p, now);
					break;
				case "employees.Hire":
					Hire(connection, player, reqId, p, now);
					break;
				case "employees.Appoint":
					Appoint(connection, player, reqId, p, now);
					break;
				case "lobby.join":
					JoinLobby(connection, player, reqId, p);
					break;
				case "lobby.leave":
					lobby.RemoveAll(c => c.player == player);
					connection.QueueResponse(reqId, ResultOk, null, null);
					break;
				default:
					connection.QueueResponse(reqId, ResultUnknownMethod, "unknown method " + method, null);
					break;
			}
		}

		void GetSessionData(ApiConnection connection, int reqId, JsonObject p)
		{
			int method = Int(p, "method", 0);
			PlayerState player = null;
			switch (method)
			{
				case 1:	// anonimus: a new player
					player = NewPlayer(null);
					break;
				case 2:	// googlePlay
				case 3:	// gameCenter
					string external = Str(p, "uderId");
					if (string.IsNullOrEmpty(external) || string.IsNullOrEmpty(Str(p, "token")))
					{
						connection.QueueResponse(reqId, ResultSideAuthFailed, "no side credentials", null);
						return;
					}
					foreach (PlayerState existing in players.Values)
						if (existing.externalID == method + ":" + external) player = existing;
					if (player == null) player = NewPlayer(method + ":" + external);
					break;
				default:
					connection.QueueResponse(reqId, ResultUnknownMethod, "unknown session method", null);
					return;
			}
			player.platform = Str(p, "platform") ?? "unknown";
			player.secretKey = NewSecret();
			player.secretKeyData = ApiFraming.Utf8NoBom.GetBytes(player.secretKey);
			Bind(connection, player);
			Say("session begun: player " + player.userID + (method == 1 ? " (anonymous)" : " (" + player.externalID + ")"));
			ulong requestID = (ulong)random.Next(100, 100000);
			connection.QueueResponse(reqId, ResultOk, null, new JsonObject
			{
				["userID"] = player.userID,
				["secureCode"] = player.secretKey,
				["requestID"] = requestID
			});
		}

		void GetSessionCheckCode(ApiConnection connection, int reqId, JsonObject credentials)
		{
			PlayerState player;
			if (!players.TryGetValue(ULong(credentials, "userId"), out player))
			{
				connection.QueueResponse(reqId, ResultUserNotExists, "user not exists", null);
				return;
			}
			player.checkCode = (ulong)random.Next(1, int.MaxValue);
			player.checkCodeTime = ServerTime;
			connection.QueueResponse(reqId, ResultOk, null, new JsonObject
			{
				["requestTime"] = player.checkCodeTime,
				["requestCode"] = player.checkCode
			});
		}

		void ContinueSession(ApiConnection connection, int reqId, JsonObject p, JsonObject credentials)
		{
			PlayerState player;
			if (!players.TryGetValue(ULong(p, "userID"), out player))
			{
				connection.QueueResponse(reqId, ResultUserNotExists, "user not exists", null);
				return;
			}
			int requestTime = Int(p, "requestTime", -1);
			if (player.checkCode == 0 || requestTime != player.checkCodeTime || ServerTime - requestTime > 60)
			{
				connection.QueueResponse(reqId, ResultExpired, "check code expired", null);
				return;
			}
			ulong expected = SessionSign.Compute(player.userID, player.secretKeyData, player.checkCode);
			player.checkCode = 0;
			if (ULong(p, "authCode") != expected || expected == 0)
			{
				connection.QueueResponse(reqId, ResultAccessDenied, "wrong auth code", null);
				return;
			}
			player.platform = Str(p, "platform") ?? player.platform;
			Bind(connection, player);
			Say("session continued: player " + player.userID);
			// the request ids go on after the ones this client already used, so none of its pending ids repeats
			connection.QueueResponse(reqId, ResultOk, null, new JsonObject { ["requestID"] = ULong(credentials, "rid") + 1 });
		}

		void Bind(ApiConnection connection, PlayerState player)
		{
			if (player.connection != null && player.connection != connection)
				lobby.RemoveAll(c => c.player == player);
			connection.player = player;
			player.connection = connection;
		}

		PlayerState NewPlayer(string externalID)
		{
			PlayerState player = new PlayerState();
			player.userID = nextUserID++;
			player.externalID = externalID;
			player.rating = 0;
			player.tickets = MaxTickets;
			players.Add(player.userID, player);
			return player;
		}

		string NewSecret()
		{
			const string letters = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
			char[] key = new char[24];
			for (int i = 0; i < key.Length; i++) key[i] = letters[random.Next(letters.Length)];
			return new string(key);
		}

		JsonObject InitInfo(PlayerState player, int now)
		{
			JsonArray leagues = new JsonArray();
			int[] bounds = { 0, 500, 1000, 1500, 2000 };
			for (int i = 0; i < bounds.Length; i++)
			{
				leagues.Add(new JsonObject
				{
					["id"] = i + 1,
					["startRating"] = bounds[i],
					["endRating"] = i + 1 < bounds.Length ? bounds[i + 1] - 1 : int.MaxValue
				});
			}
			return new JsonObject
			{
				["serverInfo"] = new JsonObject
				{
					["serverTime"] = now,
					["maxTickets"] = MaxTickets,
					["ticketRestoreIvl"] = TicketRestoreInterval
				},
				["playerData"] = PlayerData(player),
				["employees"] = player.EmployeesJSON(),
				["leagues"] = new JsonObject { ["list"] = leagues }
			};
		}

		static JsonObject PlayerData(PlayerState player)
		{
			return new JsonObject
			{
				["rating"] = player.rating,
				["tickets"] = player.tickets,
				["restoreTime"] = player.ticketRestoreAt
			};
		}

		void RestoreTicket(ApiConnection connection, PlayerState player, int reqId, JsonObject p, int now)
		{
			int count = Int(p, "count", 0);
			if (count <= 0)
			{
				connection.QueueResponse(reqId, ResultInvalidParams, "count", null);
				return;
			}
			if (player.tickets >= MaxTickets)
			{
				connection.QueueResponse(reqId, ResultInvalidParams, "tickets full", null);
				return;
			}
			player.tickets = Math.Min(MaxTickets, player.tickets + count);
			player.RestoreTicketsByTime(now, MaxTickets, TicketRestoreInterval);
			PushTickets(player);
			connection.QueueResponse(reqId, ResultOk, null, PlayerData(player));
		}

		void PushTickets(PlayerState player)
		{
			PushEvent(player, "player.ticketsChanged", new JsonObject { ["tickets"] = player.tickets, ["restoreTime"] = player.ticketRestoreAt });
		}

		void Hire(ApiConnection connection, PlayerState player, int reqId, JsonObject p, int now)
		{
			int id = Int(p, "id", 0);
			int period = Int(p, "period", 0);
			if (id < 1 || id > PlayerState.EmployeeCount || period < 1 || period > 3)
			{
				connection.QueueResponse(reqId, ResultInvalidParams, "id/period", null);
				return;
			}
			int current = player.employeeExpire[id - 1];
			if (current != PlayerState.Unlimited)
			{
				if (period == 3)
				{
					player.employeeExpire[id - 1] = PlayerState.Unlimited;
				}
				else
				{
					long from = Math.Max(now, current);
					long until = from + (period == 1 ? DaySeconds : WeekSeconds);
					player.employeeExpire[id - 1] = (int)Math.Min(int.MaxValue - 1, until);
				}
			}
			Say("player " + player.userID + " hires employee " + id + " until " + player.employeeExpire[id - 1]);
			PushEvent(player, "employee.synch", player.EmployeesJSON());
			connection.QueueResponse(reqId, ResultOk, null, player.EmployeesJSON());
		}

		void Appoint(ApiConnection connection, PlayerState player, int reqId, JsonObject p, int now)
		{
			int id = Int(p, "id", -1);
			int slot = Int(p, "vacancy", -1);
			if (slot < 0 || slot >= PlayerState.VacancyCount || id < 0 || id > PlayerState.EmployeeCount)
			{
				connection.QueueResponse(reqId, ResultInvalidParams, "id/vacancy", null);
				return;
			}
			if (id != 0 && !player.EmployeeAvailable(id, now))
			{
				connection.QueueResponse(reqId, ResultAccessDenied, "employee not hired", null);
				return;
			}
			for (int i = 0; i < player.vacancy.Length; i++)
				if (id != 0 && player.vacancy[i] == id) player.vacancy[i] = 0;
			player.vacancy[slot] = id;
			PushEvent(player, "employee.synch", player.EmployeesJSON());
			connection.QueueResponse(reqId, ResultOk, null, player.EmployeesJSON());
		}

		void PushEvent(PlayerState player, string name, JsonObject parameters)
		{
			if (player.connection == null || player.connection.closed) return;
			player.lastEventID++;
			player.connection.QueueEvent(new JsonObject
			{
				["id"] = player.lastEventID,
				["name"] = name,
				["params"] = parameters
			});
		}
		#endregion

		#region lobby
		void JoinLobby(ApiConnection connection, PlayerState player, int reqId, JsonObject p)
		{
			JsonNode carDef = p["carDef"];
			if (!(carDef is JsonObject))
			{
				connection.QueueResponse(reqId, ResultInvalidParams, "carDef", null);
				return;
			}
			if (player.tickets < 1)
			{
				connection.QueueResponse(reqId, ResultAccessDenied, "no tickets", null);
				return;
			}
			foreach (RaceRoom r in races)
				foreach (RaceMember m in r.members)
					if (m.player == player && r.stage != RaceStage.ended)
					{
						connection.QueueResponse(reqId, ResultAccessDenied, "already racing", null);
						return;
					}
			player.name = Str(p["player"] as JsonObject, "name") ?? string.Empty;
			lobby.RemoveAll(c => c.player == player);
			lobby.Add(new Claim { player = player, carDef = carDef.DeepClone() });
			Say("claim: player " + player.userID + " \"" + player.name + "\" joins the lobby (" + lobby.Count + " waiting)");
			connection.QueueResponse(reqId, ResultOk, null, new JsonObject { ["queue"] = lobby.Count });
		}

		void TickLobby(double now)
		{
			lobby.RemoveAll(c => c.player.connection == null || c.player.connection.closed);
			while (lobby.Count >= 2)
			{
				Claim a = lobby[0], b = lobby[1];
				lobby.RemoveRange(0, 2);
				RaceRoom race = new RaceRoom();
				race.id = nextRaceID++;
				race.secretCode = random.Next(1, int.MaxValue);
				race.created = now;
				race.stageStart = now;
				race.claimAcceptAt = now + ClaimAcceptDelay;
				race.beginAt = race.claimAcceptAt + RaceBeginDelay;
				race.members[0] = new RaceMember { player = a.player, index = 0, carDef = a.carDef };
				race.members[1] = new RaceMember { player = b.player, index = 1, carDef = b.carDef };
				foreach (RaceMember m in race.members)
				{
					m.SetupModel();
					m.player.tickets--;
					m.player.RestoreTicketsByTime(ServerTime, MaxTickets, TicketRestoreInterval);
					PushTickets(m.player);
				}
				races.Add(race);
				Say("race " + race.id + ": player " + a.player.userID + " against player " + b.player.userID);
			}
		}

		JsonObject ClaimJSON(RaceMember m)
		{
			return new JsonObject
			{
				["playerName"] = m.player.name,
				["playerRating"] = m.player.rating,
				["platform"] = m.player.platform,
				["car"] = m.carDef.DeepClone()
			};
		}
		#endregion

		#region race server
		void TickRaces(double now)
		{
			for (int r = races.Count - 1; r >= 0; r--)
			{
				RaceRoom race = races[r];
				if (!race.claimSent && now >= race.claimAcceptAt)
				{
					race.claimSent = true;
					for (int i = 0; i < 2; i++)
						PushEvent(race.members[i].player, "lobby.claimAccepted", new JsonObject
						{
							["playerIndex"] = i,
							["claimA"] = ClaimJSON(race.members[0]),
							["claimB"] = ClaimJSON(race.members[1])
						});
				}
				if (!race.beginSent && now >= race.beginAt)
				{
					race.beginSent = true;
					race.created = now;
					race.stageStart = now;
					for (int i = 0; i < 2; i++)
						PushEvent(race.members[i].player, "race.raceBeginned", new JsonObject
						{
							["serverInfo"] = new JsonObject { ["address"] = "127.0.0.1", ["listenPort"] = UdpPort },
							["race"] = new JsonObject
							{
								["id"] = race.id,
								["secretCode"] = race.secretCode,
								["clientIndex"] = i,
								["car_1"] = race.members[0].carDef.DeepClone(),
								["car_2"] = race.members[1].carDef.DeepClone()
							}
						});
				}
				if (!race.beginSent) continue;

				byte[][] datagrams = race.Tick(now);
				if (race.stage == RaceStage.ended && !race.resultsApplied)
				{
					race.resultsApplied = true;
					ApplyResults(race);
				}
				if (datagrams != null)
					for (int i = 0; i < 2; i++)
						if (datagrams[i] != null && race.members[i].endPoint != null)
							SendUdp(datagrams[i], race.members[i].endPoint);
				if (race.closed) races.RemoveAt(r);
			}
		}

		void ApplyResults(RaceRoom race)
		{
			bool anyWinner = race.members[0].winner || race.members[1].winner;
			RaceMember a = race.members[0], b = race.members[1];
			Say("race " + race.id + " ended: " + (anyWinner ? "winner player " + (a.winner ? a : b).player.userID : "no winner")
				+ " (times " + a.raceTime.ToString("0.000", CultureInfo.InvariantCulture) + " s / " + b.raceTime.ToString("0.000", CultureInfo.InvariantCulture) + " s)");
			foreach (RaceMember m in race.members)
			{
				m.player.races++;
				if (!anyWinner) continue;
				if (m.winner) { m.player.wins++; m.player.rating += RatingWin; }
				else m.player.rating = Math.Max(0, m.player.rating - RatingLoss);
				PushEvent(m.player, "player.SyncCommonData", new JsonObject { ["ratig"] = m.player.rating });
			}
		}

		/// <summary>Handles one race datagram; returns the reply to send back (null: none).</summary>
		byte[] HandleRaceRequest(RaceRequest request, IPEndPoint from)
		{
			switch (request.code)
			{
				case RaceRequestCode.autorization:
				{
					if (request.payload.Length < 8) return null;
					int raceID = request.ReadInt(0);
					int playerID = request.ReadInt(4);
					foreach (RaceRoom race in races)
					{
						if (race.id != raceID || !race.beginSent) continue;
						foreach (RaceMember m in race.members)
						{
							if ((int)m.player.userID != playerID) continue;
							if (!m.authorized)
							{
								m.authorized = true;
								m.clientID = nextClientID++;
								if (nextClientID > short.MaxValue) nextClientID = 1;
							}
							m.endPoint = from;
							return new ChunkWriter().Begin(RaceChunkType.credentials).Short(m.clientID).End().ToArray();
						}
					}
					return null;
				}
				case RaceRequestCode.controllState:
				{
					if (request.payload.Length < 6) return null;
					foreach (RaceRoom race in races)
					{
						RaceMember m = race.MemberByClientID(request.clientID);
						if (m == null || !from.Equals(m.endPoint)) continue;
						m.ready = (ReadyState)request.payload[0];
						m.heating = request.ReadShort(1) / 1000f;
						int gear = request.payload[3];
						m.gear = gear > 127 ? gear - 256 : gear;
						m.throttle = request.payload[4] / 255f;
						m.nitro = (request.payload[5] & 1) != 0;
						m.lastInputTime = Now;
						return null;
					}
					return null;
				}
				default:
					return null;
			}
		}
		#endregion

		void Say(string message)
		{
			Action<string> log = Log;
			if (log != null) log(message);
		}

		#region inspection (tests)
		/// <summary>Copy of a player's rating, tickets and wins; null when the user id is unknown.</summary>
		public int[] GetPlayerSummary(ulong userID)
		{
			lock (sync)
			{
				PlayerState p;
				if (!players.TryGetValue(userID, out p)) return null;
				return new[] { p.rating, p.tickets, p.wins, p.races };
			}
		}

		/// <summary>Closes every server API connection (players and their sessions are kept), as a restart of the server's front does.</summary>
		public void CloseConnections()
		{
			lock (sync)
			{
				foreach (ApiConnection c in connections.ToArray()) c.Close();
			}
		}

		public int WaitingClaims { get { lock (sync) return lobby.Count; } }
		#endregion

		#region json helpers
		static string Str(JsonObject o, string name)
		{
			JsonNode n = o?[name];
			if (n == null) return null;
			if (n is JsonValue v && v.TryGetValue(out string s)) return s;
			return n.ToJsonString();
		}

		static int Int(JsonObject o, string name, int fallback)
		{
			string s = Str(o, name);
			int value;
			return s != null && int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : fallback;
		}

		static ulong ULong(JsonObject o, string name)
		{
			string s = Str(o, name);
			ulong value;
			if (s != null && ulong.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out value)) return value;
			long signed;
			if (s != null && long.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out signed)) return unchecked((ulong)signed);
			return 0;
		}
		#endregion
	}
}
