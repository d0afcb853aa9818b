using LanteTra;
using LanteTra.UI.Font;

namespace DB.Environments
{
    /// <summary>
    /// The program's start-up, pushed by MainLoop: runs once the static initialisers that nothing
    /// else calls, then replaces itself with the profile select screen.
    /// </summary>
    public class Initialization : LanteTra.Environment
    {
        bool started;

        public override void Activation()
        {
            base.Activation();
            if (started)
                return;
            started = true;

            Language.LocalStrings.Load();
            BundleManager.Init();
            Font.Init();
            CharacterList.Init();
            LanteTra.UI.Label.Init();
            // Paint shaders and the vinyl databases (LayerPrefab's opening sequence) that the
            // progress's Aero.Init reads.
            DB.Cars.Car.PreparePaintsAndShaders();
            Metrics.Init();
            // The server's connection is made here, its address from its own setting; the player's
            // online state binds to it, so it comes second.
            Online.ServerConnection.Init();
            Online.NetworkPlayer.Init();
            LocalAndroidNotofications.Init();
            // A restart (Application.PrepareToRestert) runs the start-up again; the ad system stays.
            if (Advertisement.Advertisement.active == null)
                new Advertisement.UnityAdvertisement();

            LanteTra.Environment.ReplaceEnvironment(new ProfileSelect());
        }
    }
}
