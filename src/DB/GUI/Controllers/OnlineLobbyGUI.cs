/*
 * Lobby screen for online play. It takes the shared ServerAPI instance and creates a
 * connection-status window bound to the lobby environment and that server, plus a versus holder.
 * SwitchToWaiting only forwards to the status window.
 */
using LanteTra.UI;
using DB.GUI.Online.Claim;
using LanteTra.Network.ServerApi;
using DB.Environments;
using LanteTra;
using DB.GUI.CarSelectButton;
using LanteTra.UI.Animations;

namespace DB.GUI.Controllers
{
    public class OnlineLobbyGUI : LanteTra.UI.GUI
    {
        private OnlineLobby lobbyEnv;

        private int currentCarIndex;
        private PageSwitcher pageSwitcher;
        private Label carNameLabel;
        private string[] names;

        private Preloader preloader;
        private ChooseCarButton button;

        public ConnectingStatusWindow connectionStatus;
        /// <summary>
        /// Readonly, so it is assigned once, in the constructor.
        /// </summary>
        public readonly VersusHolder versusHolder;

        public OnlineLobbyGUI(OnlineLobby environment) : base(environment)
        {
            var server = ServerAPI.instance;

            lobbyEnv = environment;

            connectionStatus = new ConnectingStatusWindow(lobbyEnv, server);

            versusHolder = new VersusHolder();
            // The player holder is filled once here; later changes need another call to
            // UpdatePlayerHolder.
            versusHolder.UpdatePlayerHolder();
        }

        public void SwitchToWaiting()
        {
            connectionStatus.SwitchToWaiting();
        }
    }
}
