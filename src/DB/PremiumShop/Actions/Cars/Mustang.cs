using LanteTra.Common;
using DB.GUI.Controllers;
using DB.GUI.Garage;
using DB.GUI.Garage.Actions.ShopActionWindows;
// using DB.GUI.Garage.Actions.Cars; (no such namespace in this version)
// using DB.Security; (no such namespace in this version)
using DB.Boosters;
using UnityEngine;
using DB.IAP;
// using DB.Garage; (no such namespace in this version)
using DB.GUI.Garage.Tool;
using DB.GUI.Garage.Actions;
using DB.Cars.Colors;
using DB.Defs;
using DB.Cars;
using LanteTra.UGUI;
using LanteTra.UI;
using DB.GUI.Garage.Sell;
// using DB.GUI.Garage.Test; (no such namespace in this version)

namespace DB.PremiumShop.Actions.Cars
{
	/// <summary>
	/// Shop offer shown with the mustang icon under the beginner package ID.
	/// </summary>
	public class Mustang : ShopAction
	{
		public Mustang ():base(ShopActionID.pakage_beginner,false, true) {
			_iconTexture = "icon_cars_mustang";
		}

		protected override ShopAction Initialization ()
		{
			base.Initialization ();

			// Offer lifetime is set after base initialization so it is not overwritten by base
			// defaults.
			SetExpireTime (4592);
			return this;
		}

		public override int nominalExireTime { get { return 4592; } }

		public override string tileBackAsset { get { return "icon_cars_mustang"; } }

		public override global::DB.GUI.PremiumShop.Offers.OfferTile CreateTile ()
		{
			return new global::DB.GUI.PremiumShop.Offers.WindowOffer (tileSize, this, sale);
		}

	}
}
