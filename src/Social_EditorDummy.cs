/*
 * Implements the social controller without a network. Init registers a single instance as
 * Social_Controller.active. Authentication installs a DummyLoaclPlayer and reports success after a
 * 1.5 s timer, and cloud load requests succeed at once.
 */
using LanteTra;
using LanteTra.Common;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using GooglePlayGames.OurUtils;
using System;

public class Social_EditorDummy : Social_Controller
{
    static Social_EditorDummy current;

    GooglePlayGames.PlayGamesPlatform instance;

    #region initialization =====================================================================================
    public static void Init()
    {
        current = new Social_EditorDummy();
        Social_Controller.active = current;
    }
    #endregion

    #region interface =====================================================================================
    public override void Authentication(bool silent, Action<bool> complited)
    {
        Social_Controller.LoadLocalPlayerAvatar(null);
        Social_Controller.localUser = new DummyLoaclPlayer();
        // complited runs later from the timer, not during this call.
        new Timer(1.5f, () => { complited(true); }, "Social_EditorDummy.Authentication");
    }

    public override void LoadSaved(Action<string> dataLoaded)
    {

    }

    public override void CloudLoadRequest(Action<CloudSaveRequestResult, CloudSaveMetaData> resultProcessing)
    {
        // The result callback runs synchronously, before CloudLoadRequest returns. It receives
        // metadata built with (1, 1) and a five-byte zero-filled payload.
        resultProcessing(CloudSaveRequestResult.success, new CloudSaveMetaData(1, 1).SetGameData(new byte[5]));
    }
    #endregion
}
