/*
 * Horizontal alignment: left (0), center or right.
 */
namespace LanteTra.UI
{
    public enum ElementAlignH
    {
        left,
        center,
        right
    }
}
