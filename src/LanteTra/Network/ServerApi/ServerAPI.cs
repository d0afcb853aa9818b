/*
 * Client for a JSON API over one TCP socket: connects over IPv4 or IPv6, sends each request as
 * UTF-8 JSON ended by two zero bytes, and receives on socket callback threads, cutting the
 * incoming bytes at each zero pair into messages queued for the main thread. Update, driven
 * through the static UpdateActive, drains that queue, parses each message, dispatches its events
 * to handlers registered by name and passes the response to the pending Request with the same id.
 * Session methods chain requests (GetSessionData, or ContinueSession then GetSessionCheckCode then
 * player.ContinueSession) and store session data whose signature and request id go into every
 * later request. A lost connection is reported once through onConnectionBroken, and Remove stops
 * the callbacks and closes the socket.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Text;

using System.Net.Sockets;
using System.Net;
using LanteTra.DataProcess;
using LanteTra.Common;
using LanteTra.Develop;


namespace LanteTra.Network.ServerApi
{
	

    public class ServerAPI
    {

        /// <summary>
        /// Raised with true after connecting and starting to receive; raised with false when
        /// connecting fails or a handler of the true call throws.
        /// </summary>
        public event Action<bool> onConnected;
        public event Action onIpV6Trouble;

        public enum typeProtocol { IpV4, IpV6 }

		Socket socket = null;
		IPEndPoint localEndPoint;
        IPEndPoint serverEndpoint;

		ServerAPI_Config config;
        StringBuilder requestBuilder;
        Encoding UTFnoBOM;

		/// <summary>
		/// The size of one receive; a longer message arrives over several reads and is joined in
		/// dataBuffer.
		/// </summary>
		const int BUFFER_SIZE =  1024 * 16;
		byte[] receiveBuffer = new byte[BUFFER_SIZE];
		List<byte> dataBuffer = new List<byte>(BUFFER_SIZE);

		Dictionary<int, Request> requestCollection = new Dictionary<int, Request>(30);

		/// <summary>
		/// The most recently constructed client, cleared by its Remove; UpdateActive drives it.
		/// </summary>
		public static ServerAPI instance;

        Dictionary<string, ServerEventHandler> eventsHandlers = new Dictionary<string, ServerEventHandler>(10);
        Queue<string> responceQueue = new Queue<string>(10);

		public typeProtocol lastProtocol;

        /// <summary>
        /// Returned by Execute while disconnected so callers can still attach a callback; it is
        /// never stored in requestCollection, so that callback never fires.
        /// </summary>
        Request failedRequest;

		public bool isConnected = false;

        public const string platform = "android";

        /// <summary>
        /// Grows by 10 for each receive exception that is not a SocketException; values 10, 20 and
        /// 30 keep receiving, while the fourth such exception (40) breaks the connection.
        /// </summary>
        int errorCount = 0;

        public  ServerAPI(ServerAPI_Config config)
		{
			instance = this;
			this.config = config;
            requestBuilder = new StringBuilder(2048);
            UTFnoBOM = new UTF8Encoding(false);

            isConnected = false;

            failedRequest = new Request("failed", 0, 0, null);
		}


        /// <summary>
        /// While true, later connects reuse the socket and endpoints; RefreshSocket clears it so
        /// the next connect builds new ones, which is also what switching between IPv4 and IPv6
        /// requires.
        /// </summary>
        bool isBinded = false;

		/// <summary>
		/// Returns true once the connect has started, not finished; the outcome arrives through
		/// onConnected. Local port 0 lets the system choose the port.
		/// </summary>
		public bool BindAndConnect()
		{
			lastProtocol = typeProtocol.IpV4;

			if (!isBinded)
			{
				int port = 0;
				localEndPoint = new IPEndPoint(IPAddress.Any, port );
				serverEndpoint = new IPEndPoint(config.serverAddress, config.port);
			}


			try 
			{
				if (!isBinded)
				{
					// The socket this one replaces (after RefreshSocket or a failed Bind) is closed.
					if (socket != null) socket.Close();
					socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
					socket.Bind(localEndPoint);
					isBinded = true;
				}

				// Disconnecting with reuse allowed lets the same socket start a new BeginConnect.
				if (socket.Connected)
				{
					socket.Disconnect(true);
				}
				socket.BeginConnect(serverEndpoint, OnConencted, null);
            }
			catch (Exception e)
			{
                DevTools.Report("Socket init exception. " + e.Message, string.Empty, ReportLevel.warning);
                return false;
            }

			return true;
		}

        public void RefreshSocket()
        {
            isBinded = false;
        }

		public bool BindAndConnectByIpV6()
		{
			lastProtocol = typeProtocol.IpV6;

			// Without IPv6 support in the system it returns false before touching the socket.
			if (!Socket.OSSupportsIPv6){
				return false;
			}

			if (!isBinded)
			{
				Debug.Log("Bind sockets");
				int port = 0;
				localEndPoint = new IPEndPoint(IPAddress.IPv6Any, port );
				serverEndpoint = new IPEndPoint(config.serverAddressV6, config.port);
			}


			try 
			{

				if (!isBinded)
				{
					// The socket this one replaces (after RefreshSocket or a failed Bind) is closed.
					if (socket != null) socket.Close();
					socket = new Socket(AddressFamily.InterNetworkV6, SocketType.Stream, ProtocolType.Tcp);
					socket.Bind(localEndPoint);
					isBinded = true;
				}

				Debug.Log("Bind beginConnect to "+config.serverAddressV6 + ":"+config.port);

				if (socket.Connected)
				{
					socket.Disconnect(true);
				}

				socket.BeginConnect(serverEndpoint, OnConencted, null);
            }
			catch (Exception e)
			{
                DevTools.Report("Socket init exception. " + e.Message, string.Empty, ReportLevel.warning);
                return false;
            }

			return true;
		}


		


        #region Events handlers

        /// <summary>
        /// Several handlers for one name are combined into one multicast delegate.
        /// </summary>
        public void RegisterEventHandler(string name, ServerEventHandler handler)
        {
            ServerEventHandler eEvent = null;

            if (eventsHandlers.TryGetValue(name, out eEvent))
            {
                eventsHandlers[name] = eEvent + handler;
            }
            else
            {
                eventsHandlers[name] = handler;
            }
        }

        public void RemoveEventHandler(string name, ServerEventHandler handler)
        {
            ServerEventHandler eEvent = null;

            if (eventsHandlers.TryGetValue(name, out eEvent))
            {
                // Removing the last handler drops the name from the table.
                ServerEventHandler eNewEvent = eEvent - handler;
                if (eNewEvent == null)
                {
                    eventsHandlers.Remove(name);
                }
                else
                {
                    eventsHandlers[name] = eNewEvent;
                }
            }
        }

		#endregion




        #region Connect


        /// <summary>
        /// Runs as the BeginConnect callback and does nothing after Remove; receiving starts before
        /// onConnected is raised.
        /// </summary>
        void OnConencted(IAsyncResult result)
        {
            if (removed) { return; }

            try
            {
                socket.EndConnect(result);
                isConnected = true;

                StartReceive();

                try
                {
                    if (onConnected != null)
                    {
                        onConnected(true);
                    }
                }
                catch (Exception e)
                {
                    Metrics.LogError("Socket onConnect error " + e.Message, e.StackTrace);
                    if (onConnected != null) onConnected(false);
                }

            }
            catch (Exception exception)
            {
                if (onConnected != null)
                {
                    onConnected(false);
                }
            }
        }



        #endregion


        #region Session


        public event Action<SessionRequestResult, SessionData> onSessionDataReady;

        /// <summary>
        /// The caller's parameters come first and three fixed ones follow: with two caller
        /// parameters the array holds five entries, indices 0 and 1 from the caller and 2 to 4 for
        /// method, engineVersion and platform.
        /// </summary>
        public void GetSessionData(BeginSessionMethod method, params RequestParams[] methodParams)
        {
            int baseParamCount = methodParams.Length;

            RequestParams[] requestParams = new RequestParams[baseParamCount + 3];

            requestParams[baseParamCount] = new RequestParams("method", (int)method);
            requestParams[baseParamCount + 1] = new RequestParams("engineVersion", UnityEngine.Application.version);
            requestParams[baseParamCount + 2] = new RequestParams("platform", platform);

            for (int i = 0; i < baseParamCount; i++)
            {
                requestParams[i] = methodParams[i];
            }

            Request request = Execute("player.GetSessionData", requestParams);
            request.callback += GetSessionData_Callback;
        }

        /// <summary>
        /// On success the session key is also stored as UTF-8 bytes without a BOM, and later
        /// requests are signed from this session; any other status is passed on with an empty
        /// SessionData.
        /// </summary>
        void GetSessionData_Callback(Request request, ApiResponce responce)
        {
            SessionRequestResult result = (SessionRequestResult)responce.stateCode;

            Debug.Log("Get Session callback! " + result);

            if (result == SessionRequestResult.ok)
            {
                SessionData sessionData;
                sessionData = new SessionData();
                sessionData.userID = responce.data.GetInt64("userID");
                sessionData.secretKeyString = responce.data.GetString("secureCode");
                sessionData.requestID = responce.data.GetInt64("requestID");
                sessionData.secretKeyData = UTFnoBOM.GetBytes(sessionData.secretKeyString);

                currentSessionData = sessionData;
                sessionDataReady = true;

                if (onSessionDataReady != null)
                {
                    onSessionDataReady(SessionRequestResult.ok, sessionData);
                }

            }
            else
            {
                if (onSessionDataReady != null)
                {
                    onSessionDataReady(result, new SessionData());
                }
            }
        }


        SessionData currentSessionData;
        SessionData sessionToContinue;
        bool sessionDataReady = false;


        /// <summary>
        /// currentSessionData is replaced before the check-code request, so that request already
        /// carries the stored session's credentials.
        /// </summary>
        public void ContinueSession(SessionData sessisonData)
        {
            Debug.Log("Set continue session data " + sessisonData.userID + "->" + (sessisonData.secretKeyString == null ? "null" : "***"));
            sessionToContinue = sessisonData;
            currentSessionData = sessionToContinue;

            Request request = Execute("player.GetSessionCheckCode");
            request.callback += GetSessionCheckCode_Callback;

        }

        void GetSessionCheckCode_Callback(Request request, ApiResponce responce)
        {
            if (responce.stateCode == 0)
            {
                ulong requestTime = responce.data.GetInt64("requestTime");
                ulong requestCode = responce.data.GetInt64("requestCode");

                Debug.Log("Get auth request code! Time:" + requestTime + "  Code:" + requestCode);

                Debug.Log("# Request code: " + requestCode);

                // The server's request code becomes the session's requestID before GetSign, so the
                // auth code is computed with it.
                sessionToContinue.requestID = requestCode;
                ulong auth = sessionToContinue.GetSign();

                Request auth_request = Execute("player.ContinueSession",
                        new RequestParams("userID", sessionToContinue.userID),
                        new RequestParams("authCode", auth),
                        new RequestParams("requestTime", requestTime),
                        new RequestParams("engineVersion", UnityEngine.Application.version),
                        new RequestParams("platform", platform)
                        );

                auth_request.callback += UpddeteSessionData_Callback;
            }
            else
            {
                if (onSessionDataReady != null)
                {
                    onSessionDataReady((SessionRequestResult)responce.stateCode, new SessionData());
                }
            }
        }


        /// <summary>
        /// Success is reported as updated, not ok, and only the requestID of the current session is
        /// replaced.
        /// </summary>
        void UpddeteSessionData_Callback(Request request, ApiResponce responce)
        {
            SessionRequestResult result = (SessionRequestResult)responce.stateCode;
            Debug.Log("Get Session callback! " + result);

            if (result == SessionRequestResult.ok)
            {
                currentSessionData.requestID = responce.data.GetInt64("requestID");
                sessionDataReady = true;

                if (onSessionDataReady != null)
                {
                    onSessionDataReady(SessionRequestResult.updated, currentSessionData);
                }

            }
            else
            {
                if (onSessionDataReady != null)
                {
                    onSessionDataReady(result, new SessionData());
                }
            }
        }

        #endregion session




        /// <summary>
        /// Sends nothing until connected and until a session has been set up or continued.
        /// </summary>
        public void SendPing()
        {
            if (isConnected && sessionDataReady)
            {
                Execute("player.ping");
            }
        }


		#region request send


		/// <summary>
		/// Wraps the request as {"request":{...},"credentials":{"userId":...,"sig":...,"rid":...}},
		/// and the request waits in requestCollection under its id until the reply arrives.
		/// </summary>
		public Request Execute(string method, params RequestParams[] requestParams)
		{
            if (!isConnected)
            {
                Debug.Log("Try execute while conenction broken");
                return failedRequest;
            }

            // The id comes from the current session's request id, cast to int.
            Request request = new Request(method, currentSessionData.GetSign(), (int)currentSessionData.GetRequestID(), requestParams);
           

            string jsonRequest = string.Empty;

                // The shared builder is reset and filled under a lock, and its text is copied out
                // before the lock is released.
                lock (requestBuilder)
                {
                    requestBuilder.Length = 0;
                    requestBuilder.Append("{").Append("\"request\":{");
                    request.CreateJSON(requestBuilder);
                    requestBuilder.Append("}");

                    requestBuilder.Append(",\"credentials\":{")
                    .Append("\"userId\":").Append(currentSessionData.userID)
                    .Append(",\"sig\":").Append(request.sign)
                    .Append(",\"rid\":").Append(request.requestId)
                    ;

                    requestBuilder.Append("}");

                    // The two "\0" characters encode as two zero bytes, the message end that
                    // MergeDataSlices also looks for in replies.
                    requestBuilder.Append("}\0\0");

                    jsonRequest = requestBuilder.ToString();
                }

            byte[] dataRaw =  UTFnoBOM.GetBytes(jsonRequest);

            // The send starts after the current update; if starting it throws, the connection is
            // marked broken.
            Application.ExecuteAfterUpdate(()=>{
                try
                {
                    socket.BeginSend(dataRaw, 0, dataRaw.Length, SocketFlags.None, SendEnded, null);
                }
                catch (Exception e)
                {
                    ConectionBroked();
                }
            });

			// Dictionary.Add throws when a request with the same id is still waiting.
			requestCollection.Add(request.requestId, request);

			return request;
		}

		/// <summary>
		/// A failed send marks the connection broken.
		/// </summary>
		void SendEnded(IAsyncResult res)
		{
			try
			{
				socket.EndSend(res);
			}
			catch(Exception e)
			{
                ConectionBroked();
                return;
			}
		}




		/// <summary>
		/// Returns without re-arming once removed is set or the connection is broken, which stops
		/// the receive loop.
		/// </summary>
		void StartReceive()
		{
            if (removed || !isConnected) { return; }

			socket.BeginReceive(receiveBuffer, 0, receiveBuffer.Length, SocketFlags.None, ReceiveEnd, null);
		}

		
		/// <summary>
		/// Runs on the socket callback thread. SocketExceptions break the connection, while other
		/// exceptions only raise errorCount.
		/// </summary>
		void ReceiveEnd(IAsyncResult result)
		{

			try
			{
				int bytesRead =  socket.EndReceive(result);
				
				if (bytesRead > 0)
				{
					MergeDataSlices(receiveBuffer, bytesRead);
				}
				else
				{
					// A zero-byte read is the server closing the connection: it is broken, and
					// the receive is not re-armed.
					ConectionBroked();
				}
			}
			catch(SocketException ex)
			{
				Debug.Log("Socket Exception " + ex.Message +"(" + ex.SocketErrorCode + ")" + "\n" + ex.Message);
                Debug.LogError("Ололо, сломался сокет!");

                ConectionBroked();

			}
			catch(Exception ex)
			{
                errorCount += 10;
                Debug.Log("Exception "+ex+"\n" + ex.Message);
			}
			finally
			{
				// The finally block re-arms receiving after each read, but StartReceive returns at
				// once once the connection is marked broken.
				if (errorCount <= 30)
				{
					StartReceive();
				}
				else
				{
					ConectionBroked();
				}
			}

		}


        public event Action onConnectionBroken;

        /// <summary>
        /// Only the first call while connected raises the event; later calls do nothing until
        /// OnConencted sets isConnected again.
        /// </summary>
        void ConectionBroked()
        {
            if (!isConnected) { return; }
            isConnected = false;

            try
            {
                if (onConnectionBroken != null)
                {
                    onConnectionBroken();
                }
            }
            catch (Exception e)
            {
                Metrics.LogError("ConnectionBroken handle exception " + e.Message, e.StackTrace);
            }
        }


		void MergeDataSlices(byte[] data, int readCount)
		{
			for (int i = 0; i < readCount; i++)
			{
				dataBuffer.Add(receiveBuffer[i]);
			}

			// Each message ends with two zero bytes (the JSON text holds no zero byte). One read
			// may bring several messages, or the end of one and the start of the next: every
			// complete message is decoded on its own, and the unfinished rest stays in dataBuffer.
			int messageStart = 0;
			for (int i = 1; i < dataBuffer.Count; i++)
			{
				// Skips zero pairs that overlap the previous end mark. With bytes a,b,0,0,c,0,0
				// the pair at 2-3 yields "ab" and moves messageStart to 4, and the pair at 5-6
				// yields "c" and moves it to 7.
				if (i - 1 < messageStart || dataBuffer[i] != 0 || dataBuffer[i - 1] != 0)
				{
					continue;
				}

				int length = i - 1 - messageStart;
				// Two zero bytes right at a message start give length 0, and nothing is queued for
				// them.
				if (length > 0)
				{
					byte[] rawResponce = dataBuffer.GetRange(messageStart, length).ToArray();

					string strResponce = UTFnoBOM.GetString(rawResponce);

					// The queue is filled here on the socket thread and drained by Update on the
					// main thread, so both sides lock it.
					lock (responceQueue)
					{
						responceQueue.Enqueue(strResponce);
					}
				}
				messageStart = i + 1;
			}

			// Bytes up to the last end mark are removed; an unfinished message waits for the next
			// read.
			if (messageStart > 0)
			{
				dataBuffer.RemoveRange(0, messageStart);
			}


		}


		/// <summary>
		/// Events are dispatched before the request callback. A reqId of -1 carries only events,
		/// and an id without a waiting request is ignored.
		/// </summary>
		void ProcessIncommingMessage(string message)
		{
            try
            {
                ApiResponce responce = ApiResponce.Parce(message);
                int responceId = responce.requestId;

                ProcessEvents(responce);

                if (responce.requestId == -1)
                {
                }
                else
                {
                    if (requestCollection.ContainsKey(responceId))
                    {
                        Request request = requestCollection[responceId];
                        requestCollection.Remove(responceId);
                        request.ProcessResponce(responce);
                    }
                }
            }
            catch (Exception ex)
            {
                DevTools.Report("Api ProcessIncommingMessage exception " + ex.Message, ex.StackTrace, ReportLevel.error);
                Metrics.LogEvent("issue",
                    new MetricEventParam("api", new MetricEventParam("ProcessIncommingMessage", ex.Message))
                    );

                Metrics.LogError(ex.Message, ex.StackTrace);
            }

		}


        /// <summary>
        /// The highest event id already handled; events at or below it are skipped, e.g. after
        /// handling 7, repeats of 5 to 7 are ignored and 8 runs.
        /// </summary>
        int maxComplitedEventID = -1;

        void ProcessEvents(ApiResponce responce)
        {
            List<object> events = responce.events;
            if (events == null) return;

            int currentRequestMaxID = -1;
            
            foreach (object eventObj in events)
            {
                Dictionary<string, object> eventDesc = eventObj as Dictionary<string, object>;

                if (eventDesc == null)
                {
                    continue;
                }

                string eventName = eventDesc.GetString("name");
                Dictionary<string, object> eventParams = eventDesc.GetJSON("params", 1);

                int eventId = eventDesc.GetInt("id");

                if (eventId <= maxComplitedEventID)
                {
                    Debug.LogWarning("Event Already processed " + eventId);
                    continue;
                }

                if (currentRequestMaxID < eventId)
                {
                    currentRequestMaxID = eventId;
                }

                try
                {
                    ServerEventHandler eEvent = null;
                    if (eventsHandlers.TryGetValue(eventName, out eEvent))
                    {
                        Debug.Log("invoke! " + eventName);
                        // A handler that throws is reported, and the remaining events in the
                        // message still run.
                        if (eEvent != null) eEvent(eventParams);
                    }
                }
                catch (Exception ex)
                {
                    DevTools.Report("Api event exception " + ex.Message, ex.StackTrace, ReportLevel.error);
                    Metrics.LogEvent("issue",
                                new MetricEventParam("api", 
                                               new MetricEventParam(eventName, ex.Message)
                                )
                    );

                    Metrics.LogError(ex.Message, ex.StackTrace);
                }
            }


            // The highest new id is recorded at once and acknowledged to the server with
            // player.eventProcessed after the current update.
            if (currentRequestMaxID > maxComplitedEventID)
            {
                maxComplitedEventID = currentRequestMaxID;
                Application.ExecuteAfterUpdate(()=>{
                    Execute("player.eventProcessed", new RequestParams("maxProcessedID", currentRequestMaxID));
                });
            }
        }

		#endregion



        bool removed = false;

		/// <summary>
		/// Throws on a second call. Sets the removed flag, so the connection callbacks stop.
		/// </summary>
		internal void Remove()
		{
			if (removed)
			{
				throw new Exception("ApiConnection already removed");
			}
			removed = true;

			// instance is cleared only when it still points to this client.
			if (instance == this)
			{
				instance = null;
			}

            // A client that never connected has no socket to close.
            if (socket != null)
                socket.Close();
		}


		#region Environment

        /// <summary>
        /// Starts at 0, so the first ping goes out once localTime passes 15, and after that about
        /// every 15 units.
        /// </summary>
        int lastPing = 0;


		void Update()
		{
            // Messages are processed while the queue lock is held, so the socket thread waits to
            // enqueue until the drain ends.
            lock (responceQueue)
            {
                while (responceQueue.Count > 0)
                {
                    ProcessIncommingMessage(responceQueue.Dequeue());
                }
            }


            if (lastPing < Application.localTime - 15)
            {
                lastPing = Application.localTime;
                SendPing();
            }

		}


        /// <summary>
        /// Does nothing while no client is active.
        /// </summary>
        public static void UpdateActive()
        {
            if (instance != null)
            {
                instance.Update();
            }
        }

		#endregion

	}
}
