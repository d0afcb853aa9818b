/*
 * Positioning modes: absolute (0), calculatedLeft or calculatedTop.
 */
namespace LanteTra.UI
{
    public enum EPosition
    {
        absolute,
        calculatedLeft,
        calculatedTop
    }
}
