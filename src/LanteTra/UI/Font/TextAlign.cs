/*
 * Text alignment; left is 0, and center comes after right, at 2.
 */
namespace LanteTra.UI.Font
{
    public enum TextAlign
    {
        left,
        right,
        center,
        justify
    }
}
