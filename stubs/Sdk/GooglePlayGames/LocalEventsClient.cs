// Stand-in for Google Play Games' events client: counts the events of the signed-in player in memory.
using System.Collections.Generic;
using GooglePlayGames.BasicApi.Events;

namespace GooglePlayGames
{
    internal class LocalEventsClient : IEventsClient
    {
        private readonly PlayGamesPlatform platform;

        /// <summary>Count of each event id, for tests to read.</summary>
        internal readonly Dictionary<string, ulong> counts = new Dictionary<string, ulong>();

        internal LocalEventsClient(PlayGamesPlatform platform)
        {
            this.platform = platform;
        }

        public void IncrementEvent(string eventId, uint stepsToIncrement)
        {
            if (!platform.IsAuthenticated() || string.IsNullOrEmpty(eventId))
                return;
            ulong count;
            counts.TryGetValue(eventId, out count);
            counts[eventId] = count + stepsToIncrement;
        }
    }
}
