/*
 * Font render modes: pixelCorrection (0) or destantionField (1).
 */
namespace LanteTra.UI.Font
{
    public enum FontRenderMode
    {
        pixelCorrection,
        destantionField
    }
}
