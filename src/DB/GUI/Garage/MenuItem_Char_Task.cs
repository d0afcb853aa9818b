/*
 * Menu item that shows the task icon with its localized title and description. When activated, it
 * pushes a new MenuTaskPart onto the current owner garage's GUI toolkit stack.
 */
using LanteTra;
using DB.Cars;
using UnityEngine;
using LanteTra.UI;
using DB.GUI.Controlers;
using LanteTra.Tools.Unity;
using DB.GUI.Garage.Painting;

namespace DB.GUI.Garage
{
    public class MenuItem_Char_Task : MenuItem
    {
        public MenuItem_Char_Task(HexoMenu menu)
            : base(menu)
        {
            var atlas = Atlas.Get("hexoMenu");

            SetIcon(atlas["icon.big.task"], Localization.GetString("menu.char.task.title"),
                    Localization.GetString("menu.char.task.desc"));

            this.SetName("tuningIcon");
            // Width is expressed as a fraction of screen height, so the item scales with vertical
            // resolution.
            this.width = new LanteTra.UI.Unit(0.4934f, LanteTra.UI.SUnit.screenHeight);

            CreatePin(true, true);

            this.onActivaton = () =>
            {
                // Reads OwnerGarage.current only when activated, so a garage must be current by
                // then.
                DB.Environments.OwnerGarage.current.garageGUI.PushToolkit(new MenuTaskPart(DB.Environments.OwnerGarage.current));

            };
        }
    }
}
