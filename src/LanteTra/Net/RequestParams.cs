/*
 * Picks a ServerType for a request and a bool for allowCach.
 */
namespace LanteTra.Net
{
    public struct RequestParams
    {
        public ServerType server;
        public bool allowCach;
    }
}
