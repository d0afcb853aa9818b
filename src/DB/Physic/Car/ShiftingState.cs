/*
 * Shift quality from early (1) to late (5); undefined is 0, the default.
 */
namespace DB.Physic.Car
{
    public enum ShiftingState
    {
        undefined = 0,
        early = 1,
        ready = 2,
        good = 3,
        best = 4,
        late = 5
    }
}
