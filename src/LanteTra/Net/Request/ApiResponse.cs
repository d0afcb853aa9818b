/*
 * Wraps one parsed API reply: the "result" object as json, the optional "srv" object as
 * serverState, the raw reply text and the command name that produced it. The indexer returns null
 * for a missing key instead of throwing, so reading other keys of a fallback reply that only holds
 * "res" gives null.
 */
using System.Collections.Generic;
using LanteTra.DataProcess;

namespace LanteTra.Net.Request
{
    public class ApiResponse
    {
        public Dictionary<string, object> json;
        public Dictionary<string, object> serverState;
        public readonly string rawText;
        public readonly string requestMethod;

        public ApiResponse(Dictionary<string, object> json, string raw, string method)
        {
            this.json = json;
            requestMethod = method;
            rawText = raw;
        }
        
        public object this[string name]
        {
            get
            {
                if (json.ContainsKey(name))
                {
                    return json[name];
                }
                return null;
            }
        }
    }
}
