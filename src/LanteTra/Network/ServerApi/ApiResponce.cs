/*
 * Parses one JSON message from the server into its request id, status code, error text, response
 * payload and list of pushed events.
 */
using UnityEngine;
using System;
using LanteTra.DataProcess;
using LanteTra.Common;
using System.Collections.Generic;

namespace LanteTra.Network.ServerApi
{
    public class ApiResponce
	{
        public ApiResponce()
        {
            
        }
		
		public int requestId{get; private set;}
		public int stateCode{get; private set;}

        public string error { get; private set; }

        public Dictionary<string, object> data;
        public List<object> events;



        public static ApiResponce Parce(string sourceJSON)
        {
            ApiResponce responce = new ApiResponce();

            Debug.Log("Responce source " + sourceJSON);
            
            Dictionary<string, object> root = Json.Parse(sourceJSON) as Dictionary<string, object>;

            // Throws when the text is not a JSON object at the top level.
            if (root == null)
            {
                throw new Exception("Responce parce error ");
            }

            responce.requestId = root.GetInt("reqId");

            // A negative reqId marks a message that carries only events: stateCode, error and data
            // keep their defaults (0, null, null).
            if (responce.requestId >= 0)
            {
                Dictionary<string, object> status = root.GetJSON("status", -1);
                responce.stateCode = status.GetInt("code");
                // A non-zero code takes the server's error text; a zero code sets an empty string.
                if (responce.stateCode != 0)
                {
                     responce.error = status.GetString("error");
                }
                else
                {
                    responce.error = string.Empty;
                }

                responce.data = root.GetJSON("responce", 1);
            }

            responce.events = root.GetArray("events", -1);

            return responce;
        }

    }  

}
