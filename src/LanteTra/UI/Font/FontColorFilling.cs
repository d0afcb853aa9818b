/*
 * Text fill modes: none (0), solid, verticalGradient or horizontalHradient.
 */
namespace LanteTra.UI.Font
{
    public enum FontColorFilling
    {
        none,
        solid,
        verticalGradient,
        horizontalHradient
    }
}
