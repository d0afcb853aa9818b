/*
 * Session results: ok is 0, the errors take 1 to 9, and updated and error stand apart at 1024 and
 * 1025.
 */
namespace LanteTra.Network.ServerApi
{
    public enum SessionRequestResult
    {
        ok,
        unknownMethod,
        temporaryUnavailable,
        sideAuthFailed,
        unknownError,
        expired,
        invalidParams,
        userNotExists,
        needUpdate,
        accessDenied,
        updated = 1024,
        error = 1025
    }
}
