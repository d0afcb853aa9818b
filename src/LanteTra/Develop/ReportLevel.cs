/*
 * Report levels from log (1) to critical (4); zero has no member.
 */
namespace LanteTra.Develop
{
    public enum ReportLevel
    {
        log = 1,
        warning = 2,
        error = 3,
        critical = 4
    }
}
