/*
 * Owns the static ServerAPI and drives it through connect, session and init-data stages.
 * PrepareConenction connects, and OnConnected then either starts a new session by auth method or
 * continues a stored one. SessionDataReady stores the result and either retries or fetches init
 * data, after which InitDataReady sets the state to ready and computes the server clock offset.
 * Other classes, NetworkPlayer among them, listen on these static events. Init must run before
 * PrepareConenction, and again after ConnectionBroken or Release, because both discard the API.
 */
using System;
using System.Collections.Generic;
using DB.GUI.Popup;
using DB.Progress.ServerConenction;
using LanteTra;
using LanteTra.Network;
using System.Net;
using LanteTra.Network.ServerApi;
using LanteTra.Protocol;
using UnityEngine.SocialPlatforms;
using LanteTra.Common;
using LanteTra.Develop;


namespace DB.Online
{
    

    // - Init
    // - Connection
    // - Session
    // - GetPlayerData
    public static class ServerConnection
    {
        //Client objects
        public static ServerAPI serverApi;
        /// <summary>
        /// The server's serverTime minus Application.localTime, taken when init data arrives, and 0
        /// until then. For example, server 10500 and local 500 give 10000, so at local time 620
        /// serverTime reads 10620.
        /// </summary>
        private static int serverTimeOffset;
        /// <summary>
        /// InitDataReady writes this field directly and bypasses the setter, so reaching ready
        /// raises no onConenctionStateChanged.
        /// </summary>
        private static ConnectionState _connectionState;

        //Events
        public static event Action onConenctionError;
        public static event Action onConenctionAbort;
        public static event Action onClientExpired;

        //private vars
        private static Dictionary<string, object> initInfo;
        public static int serverTime { get { return Application.localTime + serverTimeOffset; } }

        #region Init

        /// <summary>
        /// Does nothing while an API exists. Without the override setting, the built-in address and
        /// port are used.
        /// </summary>
        public static void Init()
        {
            if (serverApi == null)
            {
                ServerAPI_Config config = new ServerAPI_Config();
                config.port = 4091;
                config.serverAddress = new IPAddress(new byte[] { 203, 0, 113, 36 });
                config.serverAddressV6 = IPAddress.Parse("0:0:0:0:0:ffff:cb00:7124");
                // The setting GAME_SERVER_ADDRESS ("host:port") points the client at another server.
                string serverSetting = System.Environment.GetEnvironmentVariable("GAME_SERVER_ADDRESS");
                if (!string.IsNullOrEmpty(serverSetting))
                {
                    string[] hostPort = serverSetting.Split(':');
                    config.serverAddress = IPAddress.Parse(hostPort[0]);
                    // The IPv6 address is mapped from the override, so both protocols reach the
                    // same host.
                    config.serverAddressV6 = config.serverAddress.MapToIPv6();
                    config.port = int.Parse(hostPort[1]);
                }
                serverApi = new ServerAPI(config);
                serverApi.onConnectionBroken += ConnectionBroken;
                // Init runs again after a broken connection: the handler is kept subscribed once.
                Application.onApplicationRestartPreparing -= ApplicationRestartPrepare;
                Application.onApplicationRestartPreparing += ApplicationRestartPrepare;
            }
        }

        #endregion

        #region Connection

        /// <summary>
        /// When already connected or ready, this only raises onConenctionSuccess again and leaves
        /// the socket alone. Otherwise serverApi is dereferenced, so Init must have run first.
        /// </summary>
        public static void PrepareConenction()
        {
            if (connectionState == ConnectionState.connected || connectionState == ConnectionState.ready)
            {
                ConnectionSuccess();
                if (connectionState == ConnectionState.ready)
                {
                }
            }
            else
            {
                // The handler is added on every connect attempt and never removed here, so
                // repeated calls can stack OnConnected subscriptions. It is added before the
                // connect starts: a refused connection can report back at once, on the socket's
                // thread.
                serverApi.onConnected += OnConnected;
                serverApi.BindAndConnect();
            }
        }

        /// <summary>
        /// SessionDataReady also calls this with true to retry the session setup. On success the
        /// state becomes connected and listeners are told, and the session request is deferred
        /// until after the current update. With no stored session a new one starts according to the
        /// auth method, otherwise the stored one is continued. On failure, an IPv6 attempt is
        /// repeated on a refreshed socket, and any other failure is handled as a broken connection.
        /// </summary>
        private static void OnConnected(bool success)
        {
            UnityEngine.Debug.Log(" ### OnConnected " + success);
            if (success)
            {
                connectionState = ConnectionState.connected;
                ConnectionSuccess();
                Application.ExecuteAfterUpdate(
                    delegate
                    {
                        if (!ConenctionMetaData.isSessionDataAvailable)
                        {
                            // Subscribed for each request; SessionDataReady removes it first
                            // thing, so each answer is handled once.
                            serverApi.onSessionDataReady += SessionDataReady;
                                switch (ProfileMeneger.currentAuthentification.method)
                                {
                                    case AuthType.playService:
                                        serverApi.GetSessionData(BeginSessionMethod.googlePlay, new RequestParams("uderId", Social_Controller.localUser.id), new RequestParams("token", Social_GooglePlayServices.googleLocalUser.GetIdToken()));
                                        break;
                                    case AuthType.gameCenter:
                                        serverApi.GetSessionData(BeginSessionMethod.gameCenter, new RequestParams("uderId", Social_Controller.localUser.id), new RequestParams("token", "12311231sdsadadwdwad21e"));
                                        break;
                                    case AuthType.local:
                                        serverApi.GetSessionData(BeginSessionMethod.anonimus);
                                        break;
                                }
                        }
                        else
                        {
                            serverApi.onSessionDataReady += SessionDataReady;
                            SessionData oldUserData = ConenctionMetaData.GetSessionData();
                            serverApi.ContinueSession(oldUserData);
                        }
                    }
                    );
            }
            else
            {
                if (serverApi.lastProtocol == ServerAPI.typeProtocol.IpV6)
                {
                    serverApi.RefreshSocket();
                    serverApi.BindAndConnect();
                }
                else
                {
                    ConnectionBroken();
                }
            }

        }

        #endregion


        #region session
        public static event Action<SessionRequestResult, SessionData> onSessionDataReady;

        /// <summary>
        /// userNotExists and accessDenied clear the stored session, so the OnConnected retry opens
        /// a fresh one, while expired retries with the stored session unchanged. needUpdate makes
        /// no retry and raises onClientExpired. onSessionDataReady fires for every status after
        /// this handling, so NetworkPlayer sees the session already stored.
        /// </summary>
        private static void SessionDataReady(SessionRequestResult status, SessionData sessionData)
        {
            serverApi.onSessionDataReady -= SessionDataReady;
            Metrics.LogEvent("online", new MetricEventParam("sessionStart", status));
            switch (status)
            {
                case SessionRequestResult.ok:
                    ConenctionMetaData.SetSessionData(sessionData);
                    GetInitData();
                    break;
                case SessionRequestResult.updated:
                    ConenctionMetaData.UpdateSessionData(sessionData);
                    GetInitData();
                    break;
                case SessionRequestResult.userNotExists:
                    UnityEngine.Debug.Log("User not exists. Need Create new");
                    ConenctionMetaData.ClearSessionData();
                    OnConnected(true);
                    break;
                case SessionRequestResult.accessDenied:
                    UnityEngine.Debug.Log("No access to this session. Try reauthrize or starty new session");
                    ConenctionMetaData.ClearSessionData();
                    OnConnected(true);
                    break;
                case SessionRequestResult.expired:
                    UnityEngine.Debug.Log("RequestExpired need resend");
                    OnConnected(true);
                    break;
                case SessionRequestResult.needUpdate:
                    UnityEngine.Debug.Log("### NeedUpdate!");
                    if (onClientExpired != null)
                    {
                        onClientExpired();
                    }
                    break;
            }
            if (onSessionDataReady != null)
            {
                onSessionDataReady(status, sessionData);
            }

            UnityEngine.Debug.Log("Session data ready! " + status + " " + sessionData.userID + "->" + sessionData.requestID);
        }
        #endregion

        public static event Action<ConnectionState> onConenctionStateChanged;
        /// <summary>
        /// Every assignment raises onConenctionStateChanged, even when the value is unchanged.
        /// Listener exceptions go to DevTools and Metrics instead of to the caller.
        /// </summary>
        public static ConnectionState connectionState
        {
            get { return _connectionState; }
            set
            {
                _connectionState = value;
                if (onConenctionStateChanged != null)
                {
                    try
                    {
                        onConenctionStateChanged(_connectionState);
                    }
                    catch (Exception ex)
                    {
                        DevTools.Report("ServerConnection.onConenctionStateChanged handler exception " + ex.Message, ex.StackTrace, ReportLevel.error);
                        Metrics.LogError("ServerConnection.onConenctionStateChanged:" + ex.Message, ex.StackTrace);
                        Metrics.LogEvent("issue", new MetricEventParam("online", new MetricEventParam("onConenctionStateChanged", ex.Message)));
                    }
                }
            }
        }

        public static event Action onConenctionSuccess;

        private static void ConnectionSuccess()
        {
            if (onConenctionSuccess != null)
            {
                try
                {
                    onConenctionSuccess();
                }
                catch (Exception ex)
                {
                    DevTools.Report("ServerConnection.onConenctionSuccess handler exception " + ex.Message, ex.StackTrace, ReportLevel.error);
                    Metrics.LogError("ServerConnection.onConenctionSuccess:" + ex.Message, ex.StackTrace);
                    Metrics.LogEvent("issue", new MetricEventParam("online", new MetricEventParam("onConenctionSuccess", ex.Message)));
                }
            }
        }

        /// <summary>
        /// Drops the API so that the next Init builds a fresh one, which NetworkPlayer.Init then
        /// rebinds to. The state change is raised at once, but onConenctionBroken waits until the
        /// user closes the message box, which is itself created after the current update.
        /// </summary>
        private static void ConnectionBroken()
        {
            serverApi.onConnectionBroken -= ConnectionBroken;
            serverApi.Remove();
            serverApi = null;
            connectionState = ConnectionState.notConencted;
            

            Application.ExecuteAfterUpdate(()=> {
            MessageBox mb = new MessageBox(Localization.GetString("popup.connectionError.title"), Localization.GetString("popup.connectionError.text"));
            mb.onClosed+= BrokenConnectionWidowsClosed; 
            });
        }

        public static event Action onConenctionBroken;

        /// <summary>
        /// Listener exceptions are swallowed here without being logged.
        /// </summary>
        private static void BrokenConnectionWidowsClosed()
        {
            try
            {
                if (onConenctionBroken != null)
                    onConenctionBroken();
            }
            catch (Exception)
            {
            }

        }
        /// <summary>
        /// With no API this only unsubscribes the restart handler; Init subscribes it again when it
        /// builds the next API.
        /// </summary>
        public static void Release()
        {
            UnityEngine.Debug.Log(" ### Reliease server conenction!");
            if (serverApi != null)
            {
                // The removed API is let go, as a broken connection lets it go, so the Init of
                // the restarted game builds a new one and the next PrepareConenction connects.
                serverApi.onConnectionBroken -= ConnectionBroken;
                serverApi.Remove();
                serverApi = null;
                connectionState = ConnectionState.notConencted;
            }
            Application.onApplicationRestartPreparing -= ApplicationRestartPrepare;
        }
        private static void ApplicationRestartPrepare()
        {
            Release();
        }


        #region Init Player



        /// <summary>
        /// Stores the response data in initInfo before InitDataReady reads it, and runs only after
        /// SessionDataReady has stored an ok or updated session.
        /// </summary>
        private static void GetInitData()
        {
            
            serverApi.Execute("player.getInitInfo").callback += (req, resp) =>
            {
                initInfo = resp.data;
                InitDataReady();
            };
        }



        public static event Action<Dictionary<string, object>> onInitDataReady;

        /// <summary>
        /// A missing serverTime reads as 0, giving an offset of minus localTime. For example, at
        /// local time 500 the offset is -500, so serverTime reads 0 at that moment and counts up
        /// from there.
        /// </summary>
        private static void InitDataReady()
        {
            _connectionState = ConnectionState.ready;
            Dictionary<string, object> serverInfo = initInfo.GetJSON("serverInfo");
            ServerConnection.serverTimeOffset = serverInfo.GetInt("serverTime", 0) - Application.localTime;
            try
            {
                if (onInitDataReady != null)
                    {
                    onInitDataReady(initInfo);
                }
            }
            catch (Exception ex)
            {
                Metrics.LogError("ServerConnection.onInitDataReady:" + ex.Message, ex.StackTrace);
                Metrics.LogEvent("issue", new MetricEventParam("online", new MetricEventParam("onInitDataReady", ex.Message)));
            }
        }
        #endregion Init player

    }

}
