/*
 * Text direction: leftToRight is 0 and rightToLeft is 1.
 */
namespace LanteTra.UI.Font
{
    public enum TextDirection
    {
        leftToRight = 0,
        rightToLeft = 1
    }
}
