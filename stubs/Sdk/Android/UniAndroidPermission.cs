// Stand-in for the UniAndroidPermission plugin (AndroidPermission, UniAndroidPermission): answers permission requests from a plain grant list.
using System;
using System.Collections.Generic;

public enum AndroidPermission
{
    ACCESS_COARSE_LOCATION,
    ACCESS_FINE_LOCATION,
    CAMERA,
    READ_EXTERNAL_STORAGE,
    WRITE_EXTERNAL_STORAGE,
    RECORD_AUDIO
}

public static class UniAndroidPermission
{
    /// <summary>Permissions granted so far.</summary>
    internal static readonly HashSet<AndroidPermission> granted = new HashSet<AndroidPermission>();
    /// <summary>How the user answers a request: grant unless a test says otherwise.</summary>
    internal static bool userGrants = true;
    internal static bool userNeverAskAgain;
    /// <summary>Every request made, in order.</summary>
    internal static readonly List<AndroidPermission> requests = new List<AndroidPermission>();

    public static bool IsPermitted(AndroidPermission permission)
    {
        return granted.Contains(permission);
    }

    public static void RequestPermission(AndroidPermission permission, Action onAllow = null, Action onDeny = null,
        Action onDenyAndNeverAskAgain = null)
    {
        requests.Add(permission);
        if (granted.Contains(permission) || userGrants)
        {
            granted.Add(permission);
            if (onAllow != null)
                onAllow();
        }
        else if (userNeverAskAgain)
        {
            if (onDenyAndNeverAskAgain != null)
                onDenyAndNeverAskAgain();
        }
        else if (onDeny != null)
        {
            onDeny();
        }
    }
}
