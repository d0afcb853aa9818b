/*
 * Authorization results: ok (0), failed or notAllowed.
 */
namespace LanteTra.Net
{
    public enum AuthorizationResult
    {
        ok,
        failed,
        notAllowed
    }
}
