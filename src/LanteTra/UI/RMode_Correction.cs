/*
 * Correction modes; dontChange is 0, the default, and alphaSmoothStep is 3.
 */
namespace LanteTra.UI
{
    public enum RMode_Correction
    {
        dontChange =0,
        disabled =1,
        saturation = 2,
        alphaSmoothStep = 3

    }
}
