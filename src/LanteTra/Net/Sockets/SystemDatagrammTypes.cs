/*
 * System datagram ids; oServerPing has the same value as iPong, 1, and reserverCount is 10.
 */
namespace LanteTra.Net.Sockets
{
    internal enum SystemDatagrammTypes
    {
        iPong = 1,
        oServerPing = iPong,
        reserverCount = 10
    }
}
