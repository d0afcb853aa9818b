/*
 * Player readiness steps 0 to 3, then raceComplited at 10.
 */
namespace DB.Race.Scripts.Drag
{
    public enum PlayerReadyState
    {
        notReady = 0,
        connectedAndLoaded = 1,
        heatingComplited = 2,
        startPrepared =3,
        raceComplited=10
    }
}
