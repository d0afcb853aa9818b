/*
 * Social controller that fakes sign-in and cloud loading. Init makes a new instance each call and
 * installs it as the active controller. Authentication ignores silent and reports success after
 * 1.5 seconds.
 */
using LanteTra;
using LanteTra.Callbacks;
using System;
using UnityEngine;

public class Social_EditorGPS_Dummy : Social_Controller
{
    private static Social_EditorGPS_Dummy current;

    public static void Init()
    {
        current = new Social_EditorGPS_Dummy();
        active = current;
    }

    public override bool cloudSaveAllow
    {
        get { return true; }
    }

    public override void Authentication(bool silent, Action<bool> complited)
    {
        LoadLocalPlayerAvatar();
        localUser = new DummyLoaclPlayer();
        new Timer(1.5f, () => complited(true), "Social_EditorDummy.Authentication", false, null);
    }

    /// <summary>
    /// Empty, so dataLoaded is never called.
    /// </summary>
    public override void LoadSaved(Action<string> dataLoaded)
    {

    }
    public override void CloudLoadRequest(Action<CloudSaveRequestResult, CloudSaveMetaData> resultProcessing)
    {
        // Answers synchronously with success and five zero bytes of game data.
        resultProcessing(CloudSaveRequestResult.success, new CloudSaveMetaData(1, 1).SetGameData(new byte[5]));
    } // Загружает сохранения из облака


}
