/*
 * Connect ignores its arguments and always returns true.
 */
namespace LanteTra.Net.Sockets
{
    public class UDP_Client_Legacy
    {
        public UDP_Client_Legacy()
        { }

        public bool Connect(string hostName, int port, uint secretKey)
        {
            return true;
        }
    }
}
