using DB.Progress;
using LanteTra;
using LanteTra.UI;
using DB.Chest;
using DB.Events;
using DB.MenusStatic;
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
using DB.GUI.Garage.Cars;

namespace DB.GUI.Garage.BottomBar
{
    public class CarsButton : BottomBarButton
    {
        public CarsButton(GarageMainMenu bottomMenu) : base(bottomMenu, "bottom.icon.cars", "bottomBar.lables.cars")
        {
            // Horizontal slot in the bar, in screen heights from the left edge.
            this.left = new ScreenHeight(0.371f);
        }

        public override void ActivateAction()
        {
            base.ActivateAction();
            // The tap is ignored while the garage does not allow a toolkit change.
            if (bottomMenu.garageGui.allowToolkitChange)
            {
                bottomMenu.garageGui.PushToolkit(new CarsTool());
            }
        }
    }
}
