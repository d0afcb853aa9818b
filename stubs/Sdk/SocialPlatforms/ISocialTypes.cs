// Stand-in for Unity's UnityEngine.SocialPlatforms interfaces (IUserProfile, ILocalUser, IAchievement, UserState).
using System;

namespace UnityEngine.SocialPlatforms
{
    public enum UserState
    {
        Online,
        OnlineAndAway,
        OnlineAndBusy,
        Offline,
        Playing
    }

    public interface IUserProfile
    {
        string userName { get; }
        string id { get; }
    }

    /// <summary>
    /// Empty here; Unity's ILocalUser adds Authenticate and friends.
    /// </summary>
    public interface ILocalUser : IUserProfile
    {
    }

    public interface IAchievement
    {
        string id { get; set; }
        bool completed { get; }
    }
}
