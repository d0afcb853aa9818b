/*
 * Race server connection states; notConnected is 0, so it is the default.
 */
namespace DB.Race.Online
{
    public enum RaceServerConnactionState
    {
        notConnected,
        connectingToRaceServer,
        connectionError,
        conenctionBroken,
        connected
    }
}
