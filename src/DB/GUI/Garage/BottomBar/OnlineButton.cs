using LanteTra;
using LanteTra.UI;
using DB.Progress;
using DB.Chest;
using DB.Events;
using DB.GUI.StorageMenu;
using Pelvera;
// using DB.Logic.Cars; (no such namespace in this version)
using DB.Initialize;
using DB.GUI.SpinUpdate;
using DB.Global;
// using DB.Achievement; (no such namespace in this version)
using DB.GUI.Controllers;
// using DB.Social.Shop; (no such namespace in this version)
// using DB.Automatizator.Controllers; (no such namespace in this version)
// using DB.GUI.Scene; (no such namespace in this version)
using DB.GUI.Garage.Online;
// using DB.GUI.Garage.BottomBar.Controllers; (no such namespace in this version)
using UnityEngine;
using DB.Environments;
using DB.GUI.Garage.Streetrace;
using DB.Menus;
using DB.Logic;
using DB.LEPlayer;
using DB.GUI.Garage.StreetRace.CreateRace;

namespace DB.GUI.Garage.BottomBar
{
    public class OnlineButton : BottomBarButton
    {
        public OnlineButton(GarageMainMenu bottomMenu) : base(bottomMenu, "bottom.icon.online", "bottomBar.lables.online")
        {
            // Horizontal slot in the bar, in screen heights.
            this.left = new ScreenHeight(0.5644f);
        }

        public override void ActivateAction()
        {
            base.ActivateAction();
            if (bottomMenu.garageGui.allowToolkitChange)
            {
                // The online toolkit is built for the current garage environment.
                bottomMenu.garageGui.PushToolkit(new OnlineTB(DB.Environments.Garage.current));

            }
        }
    }
}
