/*
 * Server API results: success (0), error, timeout or inProgress.
 */
namespace LanteTra.Network.ServerApi
{
    public enum RequestResult
    {
        success,
        error,
        timeout,
        inProgress
    }
}
