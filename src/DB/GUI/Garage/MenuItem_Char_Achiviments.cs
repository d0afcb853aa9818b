/*
 * Builds a menu item that shows the big achievements icon with a localized title and description.
 * Activating it pushes a MenuAchivements toolkit for the current owner garage.
 */
using UnityEngine;

using LanteTra;
using LanteTra.UI;

using DB.GUI;
using DB.GUI.Garage;
using DB.GUI.Controllers;
using DB.GameModes;
using DB.GameModes.RacePrepare;

namespace DB.GUI.Garage {
	public class MenuItem_Char_Achiviments : MenuItem {

		public MenuItem_Char_Achiviments (HexoMenu menu) : base (menu)
		{
			Atlas itemsAtlas = Atlas.Get ("hexoMenu");
			SetIcon (itemsAtlas ["icon.big.achivements"], Localization.GetString ("menu.char.achivements.title"), Localization.GetString ("menu.char.achivements.desc"));
			SetName ("tuningIcon");
			width = new Unit (0.4934f, SUnit.screenHeight);
			CreatePin (false, true);

			// While the garage GUI refuses toolkit changes, the tap does nothing, so no second
			// toolkit is stacked.
			onActivaton = delegate {
				if (Environments.OwnerGarage.current.garageGUI.allowToolkitChange) Environments.OwnerGarage.current.garageGUI.PushToolkit (new MenuAchivements (Environments.OwnerGarage.current));
			};
		}

	}

}
