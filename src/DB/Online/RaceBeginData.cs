using DB.Race.Online;

namespace DB.Online
{
    /// <summary>
    /// Данные для запуска представления режима сетевох игры.
    /// </summary>
    public struct RaceBeginData
    {
        /// <summary>
        /// Объект управлния сервером
        /// </summary>
        public RaceServerConnection liveConnection;
        /// <summary>
        /// Данные гонки
        /// </summary>
        public RaceConnectionData raceData;

        /// <summary>
        /// Pairs the race data with the live server connection the online race view is started
        /// with.
        /// </summary>
        public RaceBeginData(RaceConnectionData raceData, RaceServerConnection liveConnection)
        {
            this.raceData = raceData;
            this.liveConnection = liveConnection;
        }
    }
}
