/*
 * Turns server JSON into value structs: a race's id and secret code, and the address and port of a
 * race server.
 */
using DB.Online;
using System.Collections.Generic;
using LanteTra.Common;
using LanteTra.Network.ServerApi;

namespace DB.Online
{
    public struct RaceConnectionData
    {
        public int raceID { get; private set; }
        public int secretCode { get; private set; }

        public Dictionary<string, object> rawData { get; private set; }

        /// <summary>
        /// Reads "id" and "secretCode" as ints and keeps the whole root as rawData for fields not
        /// parsed here.
        /// </summary>
        public static RaceConnectionData ParceJSON(Dictionary<string, object> root)
        {
            return new RaceConnectionData
            {
                raceID = root.GetInt("id"),
                secretCode = root.GetInt("secretCode"),
                rawData = root
            };
        }
    }
    /// <summary>
    /// Данные подключения к сервера
    /// </summary>
    public struct RaceServerConnenctionData
    {
        public int port { get; private set; }

        public System.Net.IPAddress address { get; private set; }

        /// <summary>
        /// IPAddress.Parse throws FormatException when the "address" text is not a valid IP
        /// address.
        /// </summary>
        public static RaceServerConnenctionData ParceJSON(Dictionary<string, object> root)
        {
            return new RaceServerConnenctionData
            {
                port = root.GetInt("listenPort"),
                address = System.Net.IPAddress.Parse(root.GetString("address"))
            };
        }
    }
}
