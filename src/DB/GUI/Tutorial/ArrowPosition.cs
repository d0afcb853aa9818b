/*
 * Places a tutorial arrow at the begin (0), middle or end.
 */
namespace DB.GUI.Tutorial
{
    public enum ArrowPosition
    {
        begin,
        middle,
        end
    }
}
