// Stand-in for Unity's UnityEngine.SocialPlatforms.GameCenter.GameCenterPlatform (there is no Game Center on this machine).
namespace UnityEngine.SocialPlatforms.GameCenter
{
    public class GameCenterPlatform
    {
    }
}
