/*
 * Vertical alignment: top (0), middle or bottom.
 */
namespace LanteTra.UI
{
    public enum ElementAlignV
    {
        top,
        middle,
        bottom
    }
}
