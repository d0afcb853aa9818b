using System.Collections.Generic;
using UnityEngine;

namespace LanteTra.DataProcess
{
    /// <summary>
    /// Hands the events that come with server answers ({"type": …, …}) to their subscribers
    /// (LanteTra.Utils.EventManager). An event nobody handles is logged.
    /// </summary>
    public static class EvensManager
    {
        public static void RiceEvent(string type, Dictionary<string, object> data)
        {
            if (!Utils.EventManager.Raise(type, data))
            {
                Debug.Log("Server event without handler: " + type);
            }
        }
    }
}
