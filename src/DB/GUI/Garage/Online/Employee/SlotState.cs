/*
 * An employee slot is notAvailable (0, the default), available or hired.
 */
namespace DB.GUI.Garage.Online.Employee
{
    public enum SlotState
    {
        notAvailable,
        available,
        hired
    }
}
