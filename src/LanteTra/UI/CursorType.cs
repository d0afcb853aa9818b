/*
 * Cursor kinds; inherit is 0, the default, and none is a separate value at 1.
 */
namespace LanteTra.UI
{
    public enum CursorType
    {
        inherit,
        none,
        arrow,
        text,
        pointer,
        search,
        scrollRight,
        scrollLeft,
        scrollUp,
        scrollDown,
        hand,
        useItem,
        move,
        rotate,
        getInfo
    }
}
