/*
 * Blending modes; dontChange is 0, the default, as in the other RMode enums.
 */
namespace LanteTra.UI
{
    public enum RMode_Blending
    {
        dontChange,
        normal,
        additive
    }
}
