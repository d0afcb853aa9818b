/*
 * Carries one int field, clientID.
 */
namespace DB.Race.Online
{
    public struct Credentials
    {
        public int clientID;
    }
}
