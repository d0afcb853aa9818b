/*
 * Five online connection states; notConencted is 0, the default value.
 */
namespace DB.Online
{
    public enum ConnectionState
    {
        notConencted,
        connecting,
        connected,
        ready,
        broken
    }
}
