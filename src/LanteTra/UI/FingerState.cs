/*
 * Finger states 1 to 4, with inactive at 10; zero has no member.
 */
namespace LanteTra.UI
{
    public enum FingerState
    {
        touchBegin = 1,
        touchEnded = 2,
        touchMoving = 3,
        touchStanding = 4,
        inactive = 10
    }
}
