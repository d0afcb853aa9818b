// Stand-in for Google Play Games' GooglePlayGames.BasicApi.CommonStatusCodes and PlayerStats.
namespace GooglePlayGames.BasicApi
{
    public enum CommonStatusCodes
    {
        SuccessCached = -1,
        Success = 0,
        ServiceMissing = 1,
        ServiceVersionUpdateRequired = 2,
        ServiceDisabled = 3,
        SignInRequired = 4,
        InvalidAccount = 5,
        ResolutionRequired = 6,
        NetworkError = 7,
        InternalError = 8,
        Timeout = 15,
        Canceled = 16,
        AuthApiAccessForbidden = 3001
    }

    /// <summary>
    /// Empty here; the plugin's holds session and spending statistics.
    /// </summary>
    public class PlayerStats
    {
    }
}
