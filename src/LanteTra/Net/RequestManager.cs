/*
 * Holds the connection settings shared by all requests and drives every registered request. Each
 * Request registers itself on construction and removes itself on Close. Update, called once per
 * frame, walks the list round-robin within a time budget, so many requests cannot stall a frame.
 * ProcessAuthorizationAnswer stores the client id and key from a login reply, which
 * ApiRequest.Execute then puts into every query.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LanteTra.Net.Request;
using System;
using LanteTra.DataProcess;
using LanteTra.Develop;

namespace LanteTra.Net
{
    public static class RequestManager
    {
        private static string _apiServer;
        /// <summary>
        /// Appended directly after apiServer, with no separator added between them.
        /// </summary>
        private static string _apiPath = "api";
        /// <summary>
        /// Key used to compute the sig parameter of every API request; it is zero until
        /// ProcessAuthorizationAnswer accepts a login.
        /// </summary>
        private static uint _secretKey;
        private static ulong _clietId;
        private static string[] _staticServers;
        private static string _assetBoundlePrefix;

        static List<Request.Request> activeRequests = new List<Request.Request>(20);

        public static string apiServer
        {
            get
            {
                return _apiServer;
            }
            set
            {
                _apiServer = value;
            }
        }

        public static string apiPath
        {
            get
            {
                return _apiPath;
            }
            set
            {
                _apiPath = value;
            }
        }

        public static uint secretkey
        {
            get
            {
                return _secretKey;
            }
            set
            {
                _secretKey = value;
            }
        }

        public static ulong clientId
        {
            get
            {
                return _clietId;
            }
            set
            {
                _clietId = value;
            }
        }

        public static string[] staticServers
        {
            get
            {
                return _staticServers;
            }
            set
            {
                _staticServers = value;
            }
        }

        public static string assetBoundlePrefix 
        {
            get
            {
                return _assetBoundlePrefix;
            }
            set
            {
                _assetBoundlePrefix = value;
            }
        }

        public static string GetBestStaticServer()
        {
            // Until a server's config names the static servers there is none: the asset request
            // then fails as a download that cannot be made (and is reported), not here.
            if (_staticServers == null || _staticServers.Length == 0)
                return string.Empty;
            return _staticServers[UnityEngine.Random.Range(0, _staticServers.Length)];
        }

        /// <summary>
        /// Reads "res" from the reply: 0 stores accid and key and gives ok, 3 gives notAllowed, and
        /// 2 or any other value gives failed, so the parse-failure fallback of 255 ends as failed.
        /// A reply without "res", or a null response, throws.
        /// </summary>
        public static AuthorizationResult ProcessAuthorizationAnswer(ApiResponse result)
        {
            int intStatus = int.Parse(result["res"].ToString());
            Debug.Log("Обработка станрдартных значений авторизации " + intStatus);
            switch (intStatus)
            {
                case 0:
                    clientId = ulong.Parse(result["accid"].ToString());
                    secretkey = uint.Parse(result["key"].ToString());
                    return AuthorizationResult.ok;
                case 2: return AuthorizationResult.failed;
                case 3: return AuthorizationResult.notAllowed;
                default: return AuthorizationResult.failed;
            }
        }

        /// <summary>
        /// The request whose Update is running; null between updates.
        /// </summary>
        static Request.Request _processedRequest;
        public static Request.Request processedRequest { get { return _processedRequest; } }

        /// <summary>
        /// Index where the last interrupted walk stopped; the next walk starts right after it.
        /// </summary>
        static int lastRequestProcess;
        internal static void RegisterRequest(Request.Request request)
        {
            activeRequests.Add(request);
        }

        internal static void RemoveRequest(Request.Request request)
        {
            activeRequests.Remove(request);
        }


        public static void Update()
        {
            // Example with five requests and lastRequestProcess 2: the walk visits 3, 4, 0, 1, 2;
            // if the budget runs out after 4, the next frame starts at 0. A walk that finishes
            // without running out keeps the old start.
            int index = lastRequestProcess;
            int i = 0;
            float time = Time.realtimeSinceStartup;
            while (i < activeRequests.Count)
            {
                i++;
                index++;
                if (index >= activeRequests.Count)
                    index = 0;

                try
                {
                    _processedRequest = activeRequests[index];
                    _processedRequest.Update();
                }
                catch (Exception e)
                {
                    // A throwing request is reported and, if still registered, closed, so it is
                    // not updated again next frame.
                    DevTools.Report("Request update exception" + e.Message, "Request URL: " + _processedRequest.url + "\n Stack: " + e.StackTrace, ReportLevel.warning);
                    // A request that closed itself before throwing is out of the list already.
                    if (activeRequests.Contains(_processedRequest))
                        _processedRequest.Close();
                }

                _processedRequest = null;
                //exit_condition
                if (Time.realtimeSinceStartup - time > 0.05f)
                {
                    // The loop stops once 50 ms of real time have passed in this call; at least
                    // one request is always updated.
                    lastRequestProcess = index;
                    break;
                }
            }
        }

        /// <summary>
        /// Same effect as RemoveRequest; Request.Close calls this one.
        /// </summary>
        public static void CloseRequest(Request.Request request)
        {
            activeRequests.Remove(request);
        }
    }
}
