/*
 * Race state chunk codes: physicSnapshot is 100 and stateSnapshot is 101.
 */
namespace DB.Race.Scripts.Drag
{
    public enum RaceStateChankCode
    {
        physicSnapshot = 100,
        stateSnapshot = 101
    }
}
