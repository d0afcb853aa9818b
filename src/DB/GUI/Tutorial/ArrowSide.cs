/*
 * Four tutorial arrow sides; right is 0, so it is the default.
 */
namespace DB.GUI.Tutorial
{
    public enum ArrowSide
    {
        right,
        left,
        top,
        bottom
    }
}
