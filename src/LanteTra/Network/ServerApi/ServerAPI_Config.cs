/*
 * A server address, a separate IPv6 address, and one int port shared by both.
 */
namespace LanteTra.Network.ServerApi
{
    using System.Net;

    public struct ServerAPI_Config
    {
        public IPAddress serverAddress;
        public IPAddress serverAddressV6;
        public int port;
    }
}
