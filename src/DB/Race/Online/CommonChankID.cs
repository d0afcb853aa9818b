/*
 * Online chunk ids: credentials is 1 and physicSnapshot is 100, the same number as in
 * RaceStateChankCode.
 */
namespace DB.Race.Online
{
    public enum CommonChankID
    {
        credentials = 1,
        physicSnapshot =100, 
    }
}
