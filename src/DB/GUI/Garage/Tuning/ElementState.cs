/*
 * Tuning element states from unavailable (0) to ready (3), in declaration order.
 */
namespace DB.GUI.Garage.Tuning
{
    public enum ElementState
    {
        unavailable,
        installed,
        available,
        ready
    }
}
