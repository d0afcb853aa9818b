/*
 * Session start methods; undefined is 0, then anonimus, googlePlay and gameCenter.
 */
namespace LanteTra.Network.ServerApi
{
    public enum BeginSessionMethod
    {
        undefined,
        anonimus, 
        googlePlay,
        gameCenter
    }
}
