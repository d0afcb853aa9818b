/*
 * Shifting types: starting (0, the default), shifting or nothing.
 */
namespace DB.Physic.Car
{
    public enum ShiftingType
    {
        starting,
        shifting,
        nothing
    }
}
