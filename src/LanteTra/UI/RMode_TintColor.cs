/*
 * Tint color modes: dontChange (0, the default), multiplay or overlay.
 */
namespace LanteTra.UI
{
    public enum RMode_TintColor
    {
        dontChange = 0,
        multiplay,
        overlay
    }
}
