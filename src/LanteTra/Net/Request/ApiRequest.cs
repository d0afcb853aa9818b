/*
 * Sends commands to the game's API server one at a time and hands each reply to a callback.
 * Execute builds a signed query URL on the shared urlBuilder and constructs an ApiRequest. The
 * constructor either starts the download at once or, while another API request is in flight, puts
 * it in requestQueue. RequestManager calls Update each frame. Once the download is done, Update
 * parses the JSON reply, moves the server time forward, closes the request, calls the callback and
 * dispatches any server events. It then starts the next queued request or clears
 * requestInProgress.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LanteTra.DataProcess;

namespace LanteTra.Net.Request
{
    public class ApiRequest : Request
    {
        /// <summary>
        /// Requests waiting for the one in flight, started strictly in the order they were
        /// constructed.
        /// </summary>
        static Queue<ApiRequest> requestQueue = new Queue<ApiRequest>(10);
        /// <summary>
        /// Counter behind the reqid parameter; it is read and incremented inside the urlBuilder
        /// lock, so concurrent Execute calls get distinct ids.
        /// </summary>
        static int requestId = 0;
        private Action<ApiResponse> callback;
        private string requestURL;
        private string method;

        /// <summary>
        /// Guards requestQueue and requestInProgress together, so a request constructed while
        /// another finishes is either queued and later started, or started at once, never lost.
        /// </summary>
        static object criticalSection = new object();
        /// <summary>
        /// True from the moment a request starts until Update finds the queue empty; while it is
        /// true every new request waits.
        /// </summary>
        static bool requestInProgress = false;

        /// <summary>
        /// The base constructor registers the request with RequestManager before this body runs, so
        /// even a queued request is updated each frame; its www stays null until Init, which keeps
        /// Update idle.
        /// </summary>
        private ApiRequest(string requestURL, Action<ApiResponse> callback, string method)
        {
            this.requestURL = requestURL;
            this.callback = callback;
            this.method = method;

            lock (criticalSection)
            {
                if (requestInProgress)
                {
                    requestQueue.Enqueue(this);
                }
                else
                {
                    requestInProgress = true;
                    // Called while holding the lock, so the first request starts its download in
                    // the same call that created it.
                    Init();
                }
            }
        }

        private void Init()
        {
            www = new WWW(requestURL);
        }

        public override void Update()
        {
            base.Update();
            if (www != null)
            {
                // Only a finished download is processed; until then Update returns without effect.
                if (www.isDone)
                {
                    // A transport error skips parsing entirely and goes to the branch that passes
                    // null to the callback.
                    if (www.error == null)
                    {
                        //достанем из полученных данных необходимое
                        string raw = "";
                        // Declared outside the try so that whatever was parsed before a failure,
                        // such as systemState, still reaches the response.
                        Dictionary<string, object> result = null;
                        Dictionary<string, object> systemState = null;
                        List<object> eventList = null;
                        try
                        {

                            raw = www.text;
                            Dictionary<string, object> parsed = Json.Parse(raw) as Dictionary<string, object>;
                            // A reply without a "result" key throws from the indexer, and one
                            // whose "result" is not an object leaves result null and throws at the
                            // check below; both end in the fallback.
                            result = parsed["result"] as Dictionary<string, object>;


                            if (parsed.ContainsKey("events"))
                            {
                                eventList = parsed["events"] as List<object>;
                            }

                            if (parsed.ContainsKey("srv"))
                            {
                                systemState = parsed["srv"] as Dictionary<string, object>;
                                // Server time only moves forward: with a local value of 1000, a
                                // "ts" of 990 is ignored and one of 1010 replaces it.
                                int serverTime = int.Parse(systemState["ts"].ToString());
                                if (Application.serverTime < serverTime)
                                {
                                    Debug.Log("Обновляшки сервер тайм " + Application.serverTime + " " + serverTime);
                                    Application.serverTime = serverTime;
                                }
                            }

                            if (result == null) throw new Exception("Request result is " + (result == null ? "equal null" : parsed.GetType().ToString()));

                        }
                        catch (Exception ex)
                        {
                            Debug.LogError("Парсинг не удался " + ex.Message + "\n " + raw + "\n");
                            // A parse failure leaves the caller a response whose "res" is 255
                            // instead of a null, so callbacks that read "res" still get a value.
                            result = Json.Parse("{\"res\":255}") as Dictionary<string, object>;
                        }

                        try
                        {
                            ApiResponse response = new ApiResponse(result, www.text, this.method);
                            response.serverState = systemState;

                            // Closed before the callback runs; API requests the callback makes are
                            // still queued, since requestInProgress is only released after this
                            // block.
                            Close();

                            if (callback != null)
                                callback(response);


                            // Events are dispatched only after the callback; an exception in
                            // either is caught below and skips the remaining events.
                            if (eventList != null)
                            {
                                for (int i = 0; i < eventList.Count; i++)
                                {
                                    // Each event must be an object with a "type" key; its whole
                                    // dictionary is passed on under that type name.
                                    Dictionary<string, object> evt = eventList[i] as Dictionary<string, object>;

                                    //работа с евентами
                                    EvensManager.RiceEvent(evt["type"].ToString(), evt);
                                }
                            }
                        }
                        catch(Exception ex)
                        {
                            Debug.LogError("Ошибка в колбеке " + ex.Message + "\n " + www.text);
                        }
                    }
                    else
                    {
                        // On a download error the callback receives null instead of a response, so
                        // callbacks must check for it.
                        Close();
                        if (callback != null)
                            callback(null);
                    }

                    // Runs for both success and error, so one failed request never stalls the
                    // queue; the next request starts here and requestInProgress stays true across
                    // the handover.
                    lock (criticalSection)
                    {
                        if (requestQueue.Count == 0)
                        {
                            requestInProgress = false;
                        }
                        else
                            requestQueue.Dequeue().Init();
                    }
                }
            }
        }

        public static void SendPing()
        {
            // The empty callback discards the reply, but Update still applies its server time and
            // dispatches its events.
            Execute("system.Ping", (ApiResponse res) => { return; });
        }

        /// <summary>
        /// Returns the request, which may already be running or still queued; the reply arrives
        /// later through callback, not through the return value.
        /// </summary>
        public static ApiRequest Execute(string method, Action<ApiResponse> callback, params QueryParam[] param)
        {
            string query = null;
            // urlBuilder is one StringBuilder shared by all requests, so it is cleared and used
            // only under its own lock.
            lock (urlBuilder)
            {
                urlBuilder.Length = 0;
                // The URL has the shape apiServer + apiPath + "?cmd=" + method, followed by each
                // parameter and then the client, reqid and sig parameters.
                urlBuilder.Append(RequestManager.apiServer).Append(RequestManager.apiPath).Append("?cmd=").Append(method);

                if (param != null)
                {
                    for (int i = 0; i < param.Length; i++)
                    {
                        // Only values are URL-escaped; parameter names are appended as given.
                        urlBuilder.Append('&').Append(param[i].name).Append('=').Append(WWW.EscapeURL(param[i].val));
                    }
                }

                //генерация технических параметров
                int reqId = requestId++;
                // client and key come from RequestManager, which ProcessAuthorizationAnswer fills
                // after a successful login; before that they hold their defaults.
                UInt64 client = RequestManager.clientId;
                UInt32 key = RequestManager.secretkey;

                UInt32 sig = 0;

                // Rounds the method length up to a multiple of four: "system.Ping" has 11
                // characters, so count is 12 and one zero byte pads it.
                int count = (method.Length / 4 + (method.Length % 4 == 0 ? 0 : 1)) * 4;
                for (int i = 0; i < count; i++)
                {
                    // Each character is reduced to its low byte, then mixed with a key byte
                    // rotated left by reqId % 8, so the same method gives a different sig for
                    // different request ids.
                    var val = i < method.Length ? (byte)method[i] : (byte)0;
                    for (int j = 0; j < 4; j++)
                    {
                        var k = (byte)(((key >> (i * 8)) & 0xff));
                        var l = reqId % 8;
                        k = (byte)((k << l) | (k >> (8 - l)));
                        val = (byte)(val ^ k);
                    }
                    // The mixed byte goes into the low byte of sig, which is then rotated left by
                    // eight bits, so each character lands in a different position.
                    sig = (UInt32)(sig ^ val);
                    sig = (sig << 8) | (sig >> 24);
                }

                urlBuilder.Append("&client=").Append(client).Append("&reqid=").Append(reqId).Append("&sig=").Append(sig);

                query = urlBuilder.ToString();
            }


            // The constructor decides whether the request starts now or waits in the queue.
            ApiRequest requst = new ApiRequest(query, callback, method);

            return requst;
        }
    }
}
