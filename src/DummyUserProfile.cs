/*
 * Implements IUserProfile with constant values, and DummyLoaclPlayer extends it into a local user
 * that reports itself authenticated. Both Authenticate overloads call back immediately with
 * success, and LoadFriends fills a one-entry friend list before calling back. friends returns null
 * until LoadFriends has run.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using System;

public class DummyUserProfile : IUserProfile
{
    public int innerID;

    public string id
    {
        get
        {
            // Example: innerID 0 gives "EditorDummy", innerID 4 gives "Dummy_4".
            return innerID == 0 ? "EditorDummy" : "Dummy_" + innerID;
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
            return "Random Name";
        }
    }
}

public class DummyLoaclPlayer : DummyUserProfile, ILocalUser
{
    private IUserProfile[] _friends;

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
        // The friend's innerID is 0, so its id is "EditorDummy", the same as a local player whose
        // innerID was never set.
        _friends = new IUserProfile[] { new DummyUserProfile() };
        callback(true);
    }
}
