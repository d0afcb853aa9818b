// Stand-in for Google Play Games' smaller namespaces the project imports (Native.PInvoke, Native.Cwrapper, BasicApi.Nearby, OurUtils).
namespace GooglePlayGames.Native.PInvoke
{
    /// <summary>Platform settings the native client is built from; there is no native client here.</summary>
    public class PlatformConfiguration
    {
    }
}

namespace GooglePlayGames.Native.Cwrapper
{
    public enum CommonErrorStatus
    {
        VALID = 1,
        ERROR_NOT_AUTHORIZED = -3,
        ERROR_INTERNAL = -2,
        ERROR_TIMEOUT = -5
    }
}

namespace GooglePlayGames.BasicApi.Nearby
{
    public enum InitializationStatus
    {
        Success,
        VersionUpdateRequired,
        InternalError
    }
}

namespace GooglePlayGames.OurUtils
{
    public static class PlatformUtils
    {
        /// <summary>The stand-in platform signs in on any machine.</summary>
        public static bool Supported
        {
            get { return true; }
        }
    }
}
