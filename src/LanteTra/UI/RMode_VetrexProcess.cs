/*
 * Vertex modes; dontChange is 0, the default, followed by disabled and two matrix modes.
 */
namespace LanteTra.UI
{
    public enum RMode_VetrexProcess
    {
        dontChange =0,
        disabled =1,
        morphMatrix = 2,
        perspectiveMatrix = 3
    }
}
