/*
 * Label effects: none (0), stroke, overGlow or dropShadow.
 */
namespace LanteTra.UI.Font
{
    public enum LabelEffect
    {
        none,
        stroke,
        overGlow,
        dropShadow
    }
}
