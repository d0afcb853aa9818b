/*
 * Keeps the local player's server-side state as static properties: the id, rating, ticket count
 * and ticket restore timing. These are filled from ServerConnection's session and init-data events
 * and kept current by push handlers registered directly on ServerConnection.serverApi. Init must
 * therefore run once that API exists, and later calls only re-register the push handlers when the
 * API instance has been replaced. Every state update goes out through RaseChangeEvent with
 * PlayerStateChanged flags, so listeners learn which part changed. The class also sends the lobby
 * join request for the selected car and turns the lobby and race messages into its own events,
 * wiring up a RaceServerConnection before it announces a race.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using DB.GUI.Popup;
using LanteTra;
using LanteTra.Network.ServerApi;
using UnityEngine.SocialPlatforms;
using LanteTra.Develop;
using LanteTra.Common;
using DB.Cars;
using DB.Race.Online;
using System.Text;

namespace DB.Online
{
    public static class NetworkPlayer
    {
        #region init

        /// <summary>
        /// Set from the session's userID (cast to int) when the session result is ok or updated,
        /// and 0 until then; RaceBeginned passes it to the race connection.
        /// </summary>
        public static int playerId { get; private set; }
        public static int rating { get; private set; }

        /// <summary>
        /// Guards BindEvents, so ServerConnection's static events get exactly one subscription no
        /// matter how often Init runs.
        /// </summary>
        private static bool inited = false;

        public static void Init()
        {
            if (inited)
            {
                // A broken connection makes ServerConnection.Init build a new ServerAPI: the
                // server events are registered on it again.
                if (boundApi != ServerConnection.serverApi) BindServerEvents();
                return;
            }
            inited = true;
            BindEvents();
            // These starting values hold only until InitDataReady replaces them with the server's
            // playerData.
            tickets = 4;
            ticketRestore = Application.localTime + 480; 
        }

        private static void BindEvents()
        {
            // ServerConnection's static events outlive any one ServerAPI instance, so unlike
            // BindServerEvents these subscriptions are made only once.
            ServerConnection.onSessionDataReady += SessionDataReady;
            ServerConnection.onInitDataReady += InitDataReady;
            BindServerEvents();
        }

        /// <summary>The ServerAPI the server events are registered on.</summary>
        private static ServerAPI boundApi;

        private static void BindServerEvents()
        {
            // Recording the instance lets Init tell when ServerConnection has built a new API.
            // This requires a non-null serverApi, since the next line dereferences it.
            boundApi = ServerConnection.serverApi;
            ServerConnection.serverApi.RegisterEventHandler("player.SyncCommonData", PlayerSyncData);
            ServerConnection.serverApi.RegisterEventHandler("player.ticketsChanged", TicketChanged);

            BindClaimRaceEnevts();
        }

        /// <summary>
        /// Removes the server handlers from whatever serverApi is current, so it detaches them only
        /// if that is still the instance they were registered on.
        /// </summary>
        private static void UnbindEvents()
        {
            ServerConnection.onSessionDataReady -= SessionDataReady;
            ServerConnection.onInitDataReady -= InitDataReady;
            ServerConnection.serverApi.RemoveEventHandler("player.SyncCommonData", PlayerSyncData);
            ServerConnection.serverApi.RemoveEventHandler("player.ticketsChanged", TicketChanged);
            UnbindClaimRaceEnevts();
        }

        #endregion

        #region playerData
        /// <summary>
        /// Only a play-service login yields a name, read from the social platform's local user;
        /// every other method gives an empty string. CreateRaceClaim sends this value as the player
        /// name.
        /// </summary>
        public static string name
        {
            get
            {
                switch (ProfileMeneger.currentAuthentification.method)
                {
                    case AuthType.playService: return Social_Controller.localUser.userName;
                    default: return String.Empty;
                }
            }
        }

        private static void LoadLastState()
        {
        }

        #endregion

        #region SesionData
        /// <summary>
        /// ServerConnection raises this after its own handling of the same result. Both ok and
        /// updated take the user id, but only updated also writes the session into
        /// ConenctionMetaData. Any other result leaves playerId as it was.
        /// </summary>
        private static void SessionDataReady(SessionRequestResult result, SessionData sessionData)
        {
            switch (result)
            {
                case SessionRequestResult.ok:
                    playerId = (int)sessionData.userID;
                    break;
                case SessionRequestResult.updated:
                    playerId = (int)sessionData.userID;
                    DB.Progress.ServerConenction.ConenctionMetaData.UpdateSessionData(sessionData);
                    break;
                default: break;
            }

        }
        #endregion

        #region  UserAttributes
        /// <summary>
        /// Reads the playerData and serverInfo sections of the player.getInitInfo response. Any
        /// missing key falls back to 0, so for example an absent maxTickets leaves it at 0. The
        /// everything flag is raised because all tracked values are replaced at once.
        /// </summary>
        static void InitDataReady(Dictionary<string, object> initData)
        {

            var playerData = initData.GetJSON("playerData");
            var serverInfo = initData.GetJSON("serverInfo");

            rating = playerData.GetInt("rating", 0);
            tickets = playerData.GetInt("tickets", 0);
            ticketRestore = playerData.GetInt("restoreTime", 0);
            UnityEngine.Debug.Log("Player rating " + rating);
            maxTickets = serverInfo.GetInt("maxTickets", 0);
            ticketRestoreInterval = serverInfo.GetInt("ticketRestoreIvl", 0);
            RaseChangeEvent(PlayerStateChanged.everything);
        }
        /// <summary>
        /// Flags rating only when the pushed value differs from the stored one, reading the key
        /// "ratig" as written. For example, stored 1200 and pushed 1250 raise the rating flag and
        /// store 1250. A missing key reads as 0 and counts as a change unless rating is already 0.
        /// When nothing changed, listeners are still called, with the nothing flag.
        /// </summary>
        private static void PlayerSyncData(Dictionary<string, object> evntParams)
        {
            UnityEngine.Debug.Log("# PlayerDataSynced");

            PlayerStateChanged flags = PlayerStateChanged.nothing;

            int currentRating = evntParams.GetInt("ratig", 0);
            if (currentRating != rating)
            {
                UnityEngine.Debug.Log("RatigChanged");
                flags |= PlayerStateChanged.rating;
                rating = currentRating;
            }

            RaseChangeEvent(flags);
        }
        #endregion

        #region tickets

        public static int tickets { get; private set; }
        public static int ticketRestore { get; private set; }
        public static int maxTickets { get; private set; }
        public static int ticketRestoreInterval { get; private set; }

        /// <summary>
        /// Returns without calling onComplited when no ServerAPI exists, for example after a broken
        /// connection. Success means stateCode 0. The method does not change tickets itself: the
        /// count changes only through TicketChanged or InitDataReady.
        /// </summary>
        internal static void RestoreTickets(int count, Action<bool> onComplited)
        {
            if (ServerConnection.serverApi == null) return;
            ServerConnection.serverApi.Execute("player.RestoreTicket", new RequestParams("count", count)).callback += (request, responce) =>
            {
                if (!(onComplited == null)) onComplited(responce.stateCode == 0);
            };
        }

        public static event Action<PlayerStateChanged> onPlayerStateChanged;

        /// <summary>
        /// Overwrites both the count and the restore time from the push; a missing key sets that
        /// value to 0.
        /// </summary>
        private static void TicketChanged(Dictionary<string, object> evntParams)
        {
            tickets = evntParams.GetInt("tickets", 0);
            ticketRestore = evntParams.GetInt("restoreTime", 0);
            RaseChangeEvent(PlayerStateChanged.tickets);
        }

        /// <summary>
        /// Catches and reports listener exceptions, so a failing subscriber does not propagate into
        /// the server event dispatch that called in. Because the delegate is invoked as a whole, a
        /// listener that throws stops the listeners after it in the invocation list.
        /// </summary>
        private static void RaseChangeEvent(PlayerStateChanged changeFlags)
        {
            if (onPlayerStateChanged != null)
            {
                try
                {
                    onPlayerStateChanged(changeFlags);
                }
                catch (Exception ex)
                {
                    DevTools.Report("NetworkPlayer.RaseChangeEvent exception " + ex.Message, ex.StackTrace, ReportLevel.error);
                }
            }
        }
        #endregion

        #region CreateRace
        /// <summary>
        /// Called from BindServerEvents, so the lobby and race handlers follow each new ServerAPI
        /// too.
        /// </summary>
        private static void BindClaimRaceEnevts()
        {
            ServerConnection.serverApi.RegisterEventHandler("race.raceBeginned", RaceBeginned);
            ServerConnection.serverApi.RegisterEventHandler("lobby.claimAccepted", RaceClaimAccepted);
        }

        private static void UnbindClaimRaceEnevts()
        {
            ServerConnection.serverApi.RemoveEventHandler("race.raceBeginned", RaceBeginned);
            ServerConnection.serverApi.RemoveEventHandler("lobby.claimAccepted", RaceClaimAccepted);
        }

        /// <summary>
        /// Serialises Car.selected to JSON and sends it, with the player's name, as lobby.join; a
        /// live serverApi is required. The call's result reaches onClimeCreated through
        /// JoinLobyCallback, while acceptance arrives later as the lobby.claimAccepted push.
        /// </summary>
        public static void CreateRaceClaim()
        {
            StringBuilder sb = new StringBuilder(1000);
            Car.selected.ToJSON(sb, false);
            ServerConnection.serverApi.Execute("lobby.join", RequestParams.JsonString("carDef", sb.ToString()), new RequestParams("player", new RequestParams("name", name))).callback += JoinLobyCallback;
        }

        public static event Action<bool> onClimeCreated;

        /// <summary>
        /// Reports stateCode 0 as true. It returns early when nobody listens, and logs listener
        /// exceptions to Metrics instead of rethrowing them.
        /// </summary>
        private static void JoinLobyCallback(Request request, ApiResponce responce)
        {
            if (onClimeCreated == null) return;
            try
            {
                onClimeCreated(responce.stateCode == 0);
            }
            catch (Exception ex)
            {
                Metrics.LogEvent("issue", new MetricEventParam("onClimeCreated"));
                Metrics.LogError("NetworkPlayer.JoinLobyCallback " + ex.Message, ex.StackTrace);
            }
        }

        public static event Action<ClimeAcceptData> onClimeAccepted;

        /// <summary>
        /// Parsing is skipped when nobody listens. ParceJSON runs outside the try, so only listener
        /// exceptions are logged here.
        /// </summary>
        private static void RaceClaimAccepted(Dictionary<string, object> evntParams)
        {
            UnityEngine.Debug.Log("# RaceClimeAccepted");

            if (onClimeAccepted == null) return;
            ClimeAcceptData data = ClimeAcceptData.ParceJSON(evntParams);

            try
            {
                onClimeAccepted(data);
            }
            catch (Exception ex)
            {
                Metrics.LogEvent("issue", new MetricEventParam("RaceClaimAccepted"));
                Metrics.LogError("NetworkPlayer.RaceClaimAccepted " + ex.Message, ex.StackTrace);
            }

        }
        #endregion

        #region CreateRace
        public static event Action<RaceBeginData> onRaceBeginned;
        /// <summary>
        /// Reads the server address and port and the race id and secret code from the push, then
        /// configures the live RaceServerConnection with them and playerId. Listeners receive the
        /// race data together with that connection. The raceBeginned metric is logged whether or
        /// not a listener threw.
        /// </summary>
        private static void RaceBeginned(Dictionary<string, object> evntParams)
        {
            RaceServerConnenctionData serverData = RaceServerConnenctionData.ParceJSON(evntParams.GetJSON("serverInfo"));
            RaceConnectionData raceConnectionData = RaceConnectionData.ParceJSON(evntParams.GetJSON("race"));

            RaceServerConnection raceConn = RaceServerConnection.GetLiveConnection();
            raceConn.SetConnectionData(serverData.address, serverData.port);
            raceConn.SetRaceData(raceConnectionData.raceID, playerId, raceConnectionData.secretCode);
            // Deferring the connect through ExecuteAfterUpdate lets the onRaceBeginned listeners
            // below run first, so they can set themselves up on raceConn before it begins
            // connecting.
            Application.ExecuteAfterUpdate(delegate { raceConn.BeginConenction(); });

            RaceBeginData raceData = new RaceBeginData(raceConnectionData, raceConn);
            try
            {
                if (onRaceBeginned != null)
                    onRaceBeginned(raceData);
            }
            catch (Exception ex)
            {
                Metrics.LogEvent("issue", new MetricEventParam("RaceBeginned"));
                Metrics.LogError("NetworkPlayer.RaceBeginned " + ex.Message, ex.StackTrace);
            }


            Metrics.LogEvent("online", new MetricEventParam("raceBeginned"));
        }
        #endregion
    }
}
