/*
 * Vertical text alignment: top is 0, middle 1 and bottom 2.
 */
namespace LanteTra.UI.Font
{
    public enum TextVAlign
    {
        top = 0,
        middle = 1,
        bottom = 2
    }
}
