/*
 * Mask modes; dontChange is 0, the default, and motion is 3.
 */
namespace LanteTra.UI
{
    public enum RMode_Mask
    {
        dontChange = 0,
        dissable =1,
        stensil = 2,
        motion = 3
    }
}
