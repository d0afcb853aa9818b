/*
 * Five concrete right-side panels, one per kind of immovable, that differ only in their localized
 * title key and their picture from ImmovableGUI.atlas. Each passes the immovable to RightMenu.
 * That constructor runs first and builds the frame, header label, picture slot and the buy or
 * level content. The calls here therefore only fill elements that already exist.
 */
using DB.GUI.Controllers;
using LanteTra.UI.Font;
using UnityEngine;

namespace DB.GUI.Immovables
{
    public class TireService : RightMenu
    {
        public TireService(DB.Immovables.Immovable immovable) : base(immovable)
        {
            SetHeader(LanteTra.Localization.GetString("immovable.tireShop.title"));
            SetPicture(ImmovableGUI.atlas["picture.tireShop"]);
        }
    }

    public class CarWash : RightMenu
    {
        public CarWash(DB.Immovables.Immovable immovable) : base(immovable)
        {
            SetHeader(LanteTra.Localization.GetString("immovable.carWash.title"));
            SetPicture(ImmovableGUI.atlas["picture.carWash"]);
        }
    }

    public class GasStation : RightMenu
    {
        public GasStation(DB.Immovables.Immovable immovable) : base(immovable)
        {
            SetHeader(LanteTra.Localization.GetString("immovable.gasStation.title"));
            SetPicture(ImmovableGUI.atlas["picture.gasStation"]);
        }
    }

    public class PartShop : RightMenu
    {
        public PartShop(DB.Immovables.Immovable immovable) : base(immovable)
        {
            SetHeader(LanteTra.Localization.GetString("immovable.partShop.title"));
            SetPicture(ImmovableGUI.atlas["picture.partShop"]);
        }
    }

    public class AutoService : RightMenu
    {
        public AutoService(DB.Immovables.Immovable immovable) : base(immovable)
        {
            // Both the title and the picture use the "service" keys rather than a name matching
            // the class.
            SetHeader(LanteTra.Localization.GetString("immovable.service.title"));
            SetPicture(ImmovableGUI.atlas["picture.service"]);
        }
    }
}
