/*
 * Race events stateComplited, folstart and readyToStart, numbered 0 to 2.
 */
namespace DB.Race.Events
{
    public enum EventType
    {
        stateComplited,
        folstart,
        readyToStart
    }
}
