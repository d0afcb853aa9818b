/*
 * Request results; ok is 0, followed by three failure kinds.
 */
namespace LanteTra.Net.Request
{
    public enum RequestResult
    {
        ok,
        invaludRequest,
        auhtorizationFail,
        createUserFail
    }
}
