/*
 * Online request codes: ping is 1, autorization 2 and controllState 10.
 */
namespace DB.Race.Online
{
    public enum RequestCode
    {
        ping = 1,
        autorization = 2,
        controllState = 10
    }
}
