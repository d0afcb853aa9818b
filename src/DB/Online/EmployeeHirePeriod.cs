/*
 * Employee hire periods numbered 1 to 3; zero has no member.
 */
namespace DB.Online
{
    public enum EmployeeHirePeriod
    {
        day = 1,
        weak = 2,
        foreaver = 3
    }
}
