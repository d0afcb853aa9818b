using System.Collections.Generic;
using LanteTra.Common;

namespace DB.Online
{
    /// <summary>
    /// Данные принятия отчёта.
    /// </summary>
    public struct ClimeAcceptData
    {
        /// <summary>
        /// Индекс игрока
        /// </summary>
        public int playerIndex { get; private set; }
        /// <summary>
        /// Данные игрока
        /// </summary>
        public Dictionary<string, object> playerClime { get; private set; }
        /// <summary>
        /// Данные соперника
        /// </summary>
        public Dictionary<string, object> opponentClime { get; private set; }
        /// <summary>
        /// Данные в формате JSON
        /// </summary>
        public Dictionary<string, object> rawData { get; private set; }

        public static ClimeAcceptData ParceJSON(Dictionary<string, object> root)
        {
            ClimeAcceptData climeData = new ClimeAcceptData();
            climeData.playerIndex = root.GetInt("playerIndex");
            //Парсинг клаймов игрока
            climeData.playerClime = root.GetJSON(climeData.playerIndex == 0 ? "claimA" : "claimB");
            climeData.opponentClime = root.GetJSON(climeData.playerIndex == 0 ? "claimB" : "claimA");
            // The full root is kept for fields not parsed here.
            climeData.rawData = root;
            return climeData;
        }
    }
}
