/*
 * Social controller for play without a platform account. Init creates its instance only once and
 * reinstalls it as the active controller on each call. Authentication loads the avatar, sets a
 * CurrentLocalPlayer as the local user and reports success after half a second, whatever silent
 * is; LoadSaved never calls its callback. LocalUserProfile builds its id and name from innerID,
 * while CurrentLocalPlayer swaps the id for the device identifier and keeps the innerID-based
 * name. Its Authenticate overloads succeed at once, and LoadFriends gives a single friend.
 */
using LanteTra;
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class Social_LocalPlayer : Social_Controller
{
    private static Social_LocalPlayer current;

    public static void Init()
    {
        if (current == null) current = new Social_LocalPlayer();
        active = current;
    }

    public override void Authentication(bool silent, Action<bool> complited)
    {
        LoadLocalPlayerAvatar();
        localUser = new CurrentLocalPlayer();
        new Timer(0.5f, () => complited(true), "LocalPlayer.Authentication", false, null);
    }
    public override void LoadSaved(Action<string> dataLoaded)
    {

    }
}

public class LocalUserProfile:IUserProfile {

    public int innerID;
    public virtual string id
    {
        get
        {
            // Example: innerID 0 gives id "Local" and name "LocalPlayer"; innerID 3 gives
            // "Local_3" and "LocalPlayer #3".
            return  innerID == 0 ? "Local" : "Local_"+innerID;
        }
    }

    public Texture2D image
    {
        get
        {
            return Texture2D.whiteTexture;
        }
    }

    public bool isFriend
    {
        get
        {
            return false;
        }
    }

    public UserState state
    {
        get
        {
            return UserState.Online;
        }
    }

    public string userName
    {
        get
        {
           return innerID == 0 ? "LocalPlayer" : "LocalPlayer #" + innerID;
        }
    }
}

public class CurrentLocalPlayer : LocalUserProfile, ILocalUser
{
    private IUserProfile[] _friends;
    private string _id;

    public CurrentLocalPlayer()
    {
        // Read once at construction, so id stays the same for this object's lifetime; userName
        // still comes from innerID.
        _id = SystemInfo.deviceUniqueIdentifier;
    }

    public override string id
    {
        get
        {
            return _id;
        }
    }

    public bool authenticated
    {
        get
        {
            return true;
        }
    }

    public IUserProfile[] friends
    {
        get
        {
            return _friends;
        }
    }

    public bool underage
    {
        get
        {
            return false;
        }
    }

    public void Authenticate(Action<bool> callback)
    {
        callback(true);
    }

    public void Authenticate(Action<bool, string> callback)
    {
        callback(true, "success");
    }

    public void LoadFriends(Action<bool> callback)
    {
        // The friend keeps innerID 0, so its id is "Local" and its name "LocalPlayer".
        _friends = new IUserProfile[] { new LocalUserProfile() };
        callback(true);
    }
}
