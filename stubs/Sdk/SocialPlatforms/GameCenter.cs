// Stand-in for Unity's UnityEngine.SocialPlatforms.GameCenter.GameCenterPlatform (there is no Game Center on this machine).
namespace UnityEngine.SocialPlatforms.GameCenter
{
    public class GameCenterPlatform
    {
        /// <summary>Game Center shows no banners here; the setting is only kept.</summary>
        public static void ShowDefaultAchievementCompletionBanner(bool value)
        {
            showBanner = value;
        }

        internal static bool showBanner;
    }
}
