using System;
using System.Collections.Generic;

using LanteTra.Develop;

namespace LanteTra.Utils
{
    /// <summary>
    /// Events by name with a JSON payload (the server's event list, see
    /// DataProcess.EvensManager): handlers subscribe to a type and get each event of it.
    /// </summary>
    public static class EventManager
    {
        static readonly Dictionary<string, Action<Dictionary<string, object>>> handlers =
            new Dictionary<string, Action<Dictionary<string, object>>>(20);

        public static void Subscribe(string type, Action<Dictionary<string, object>> handler)
        {
            Action<Dictionary<string, object>> current;
            handlers.TryGetValue(type, out current);
            handlers[type] = current + handler;
        }

        public static void Unsubscribe(string type, Action<Dictionary<string, object>> handler)
        {
            Action<Dictionary<string, object>> current;
            if (handlers.TryGetValue(type, out current))
            {
                current -= handler;
                if (current == null)
                {
                    handlers.Remove(type);
                }
                else
                {
                    handlers[type] = current;
                }
            }
        }

        public static bool HasHandler(string type)
        {
            return handlers.ContainsKey(type);
        }

        /// <summary>
        /// Calls every handler of the type; an exception in one is reported and the others still
        /// run. Answers false when nothing handles the type.
        /// </summary>
        public static bool Raise(string type, Dictionary<string, object> data)
        {
            Action<Dictionary<string, object>> current;
            if (!handlers.TryGetValue(type, out current))
            {
                return false;
            }
            foreach (Action<Dictionary<string, object>> handler in current.GetInvocationList())
            {
                try
                {
                    handler(data);
                }
                catch (Exception e)
                {
                    DevTools.Report("Event '" + type + "' handler exception: " + e.Message, e.StackTrace, ReportLevel.error);
                }
            }
            return true;
        }
    }
}
