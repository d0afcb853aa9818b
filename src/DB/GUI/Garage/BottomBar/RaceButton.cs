using DB.Progress;
using LanteTra;
using LanteTra.UI;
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
using DB.GUI.Garage.Streetrace;
// using DB.GUI.Scene; (no such namespace in this version)
using UnityEngine;
using DB.Logic;
using DB.LEPlayer;
using DB.Menus;
// using DB.GUI.Garage.BottomBar.Controllers; (no such namespace in this version)
using DB.GUI.Garage.StreetRace.CreateRace;
using DB.Environments;
namespace DB.GUI.Garage.BottomBar
{
    public class RaceButton : BottomBarButton
    {
        public RaceButton(GarageMainMenu bottomMenu) : base(bottomMenu, "bottom.icon.race", "bottomBar.lables.race")
        {
            // Rightmost slot at 1.1 sh inside the 1.28 sh holder.
            this.left = new ScreenHeight(1.100f);
        }

        public override void ActivateAction()
        {
            Debug.Log("Race start!!");
            base.ActivateAction();
            if (bottomMenu.garageGui.allowToolkitChange)
            {
                // Unlike the other buttons, this one pushes a new environment, the map view,
                // instead of a toolkit.
                Environment.PushEnvironment(new MapViewNew());
            }
        }
    }
}
