/*
 * A centered status window for joining an online race, with a message line and a cancel button
 * that makes the lobby leave. It starts in the waiting state and hides itself when the server API
 * reports the lobby.claimAccepted event. ShowUDP_Retry or ShowUDP_FAILED show it again with a
 * matching message and hide the cancel button. Remove unregisters the event handler.
 */
using DB.Cars;
using DB.Online;
using LanteTra;
using LanteTra.Net.Sockets;
using LanteTra.Network.ServerApi;
using LanteTra.UI;
using LanteTra.UI.Font;
using System.Collections.Generic;

namespace DB.GUI.Online.Claim
{
    public class ConnectingStatusWindow : Rect
    {
        DB.Environments.OnlineLobby onlineEnv;
        readonly ServerAPI serverApi;
        Element waitWindow;
        Label waitLabel;

        NotificationButtonBlue cancellButton;

        UDP_Client raceServerConnection;

        public ConnectingStatusWindow(Environments.OnlineLobby onlineEnv, ServerAPI serverApi)
        {
            this.onlineEnv = onlineEnv;
            this.serverApi = serverApi;
            BaseInit();
            CreateBaseGUI();
            // Handlers are registered on the serverApi passed in, and Remove unregisters from it.
            BindEvents();
        }

        void BaseInit()
        {
            Style("width:0.55sh;height:0.6sh;center:0.38sh;middle:-0.1sh;z-index:100;").AppendToRoot();
        }

        void CreateBaseGUI()
        {
            waitLabel = new Label(new Unit(0.05f, SUnit.screenHeight), TextAlign.center, TextVAlign.top).SDF_Effect_Stroke(UnityEngine.Color.black, 0.5f, 0.6f).SetText("").Style("width:100%;height:0.05sh;middle:0px;").AppendTo(this) as Label;

            // The button is appended to the UI root rather than to this window, so the methods
            // below show and hide it on their own, separately from the window.
            cancellButton = new NotificationButtonBlue("CANCEL", () => { onlineEnv.Leave(); }).Style("width:0.45sh;bottom:0.05sh;center:0px;").AppendToRoot().Show() as NotificationButtonBlue;

            SwitchToWaiting();
        }

        void BindEvents()
        {
            serverApi.RegisterEventHandler("lobby.claimAccepted", RaceClaimAccepted);
        }

        void RaceClaimAccepted(Dictionary<string, object> evntParams)
        {
            // Only the window is hidden here; the cancel button is left as it is.
            Hide();
        }

        public void SwitchToWaiting()
        {
            waitLabel.SetText(Localization.GetString("online.claimWindow.search"));
            // Brings back the cancel button, which the retry and failure states hide.
            cancellButton.Show();
        }

        public void ShowUDP_Retry()
        {
            Show();
            // The user cannot cancel while the race connection is being retried.
            waitLabel.SetText(Localization.GetString("online.claimWindow.raceConnect"));
            cancellButton.Hide();
        }

        /// <summary>
        /// Cancel stays hidden: the lobby leaves by itself three seconds after the failure.
        /// </summary>
        public void ShowUDP_FAILED()
        {
            Show();
            waitLabel.SetText(Localization.GetString("popup.connectionError.text"));
            cancellButton.Hide();
        }

        void RaceBeginned(Dictionary<string, object> evntParams)
        {

        }

        void ConnectionEnded()
        {

        }

        public override void Remove()
        {
            base.Remove();
            // Unregistered from the ServerAPI it was registered on: after a broken connection
            // ServerConnection.serverApi is null (or a newer one).
            serverApi.RemoveEventHandler("lobby.claimAccepted", RaceClaimAccepted);
        }
    }
}
