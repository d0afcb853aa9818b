/*
 * Builds a menu item that shows the big statistics icon with a localized title and description.
 * Activating it pushes a MenuStatistic toolkit for the current owner garage.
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
	public class MenuItem_Char_Stat : MenuItem {

        public MenuItem_Char_Stat (HexoMenu menu) : base (menu)
		{
			Atlas itemsAtlas = Atlas.Get ("hexoMenu");
			SetIcon (itemsAtlas ["icon.big.statistic"], Localization.GetString ("menu.char.statistic.title"), Localization.GetString ("menu.char.statistic.desc"));
			SetName ("tuningIcon");
			width = new Unit (0.4934f, SUnit.screenHeight);
			// Here CreatePin gets false for both arguments, where the achievements item passes
			// true as the second.
			CreatePin (false, false);

			// When allowToolkitChange is false the activation is dropped.
			onActivaton = delegate {
				if (Environments.OwnerGarage.current.garageGUI.allowToolkitChange) Environments.OwnerGarage.current.garageGUI.PushToolkit (new MenuStatistic (Environments.OwnerGarage.current));
			};
		}

	}

}
