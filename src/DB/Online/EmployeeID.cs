/*
 * Employee ids 1 to 5, with none at 0 for no employee.
 */
namespace DB.Online
{
    public enum EmployeeID
    {
        none = 0,
        lawyer = 1,
        manager = 2,
        mechanic = 3,
        refueler = 4,
        organizer = 5
    }
}
