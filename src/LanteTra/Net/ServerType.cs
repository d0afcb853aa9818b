/*
 * Three server kinds: staticServer (0), requestServer and otherServer.
 */
namespace LanteTra.Net
{
    public enum ServerType
    {
        staticServer,
        requestServer,
        otherServer
    }
}
