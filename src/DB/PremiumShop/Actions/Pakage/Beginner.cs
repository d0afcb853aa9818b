/*
 * Shop offer for a paid package that adds 500 gold. While unpaid, its window shows a buy button
 * labelled with the store price; once bought, it shows a claim button. The purchase callback moves
 * the state from waitTimer to bought and, by applying the package, on to complited.
 */
using System;
using LanteTra.Common;
using DB.GUI;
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
using DB.GUI.Garage.Actions;
// using DB.GUI.Garage.Actions.Actions.ShopWindow.PackageBeginner; (no such namespace in this version)
using DB.IAP.Products;

namespace DB.PremiumShop.Actions.Pakage
{
	public class Beginner:ShopAction
	{
		/// <summary>
		/// The window draws a button only for waitTimer and bought; complited gets no button.
		/// </summary>
		enum ActionState
		{
			waitTimer,
			bought,
			complited
		}
		ActionState paymentState;
		public Beginner():base(ShopActionID.cars_mustang,false, true) {
			_iconTexture = "icon_package_beginner";

			paymentState = ActionState.waitTimer;
		}

		protected override ShopAction Initialization ()
		{
			base.Initialization ();

			SetExpireTime (9287);
			return this;
		}

		public override int nominalExireTime { get { return 9287; } }

		public override string tileBackAsset { get { return "icon_package_beginner"; } }

		public override global::DB.GUI.PremiumShop.Offers.OfferTile CreateTile ()
		{
			return new global::DB.GUI.PremiumShop.Offers.WindowOffer (tileSize, this, sale);
		}

		public override ActionWindoww OpenWindow ()
		{
			var ret = base.OpenWindow ();

			var windowContainer = ret.container;
			var mlt = new TexturedRect().Style ("width:50%;height:50%;center:0px;middle:0px;").AppendTo (windowContainer);

			switch(paymentState)
			{
			case ActionState.waitTimer:
				
				NotificationButtonGreen button = null;
				// BuyRequest uses storeProduct, which is set only when the store callback below
				// reports success.
				button = new NotificationButtonGreen (string.Empty, () =>
				{
					button.Disable();
					BuyRequest ();
				}).Style ("bottom:0.035sh;center:0px;width:0.4sh;").AppendTo (windowContainer) as NotificationButtonGreen;

				bool loading = false;
				// A false return from ProcessProducts is taken as the store still connecting, so
				// the button is disabled with a connecting label. A callback arriving afterwards
				// sees loading set, undoes that, and on success writes the localized price and
				// currency code into the label.
				loading = !StoreManager.ProcessProducts (s =>
				{
					// The window may have been closed before the store answers; nothing is updated
					// then.
					if (windowContainer.removed)
						return;
					
					if (loading)
						button.Disable (false);

					if (s == StoreInitializationState.success) {
						storeProduct = StoreManager.GetProduct<DB.IAP.Products.Package_Beginner> ();
						var md = storeProduct._definition.metadata;
						button.SetLabelText ($"Купить {md.localizedPriceString} {md.isoCurrencyCode}");
					}
				});
				if (loading)
					button.Disable ().SetLabelText ("ПОДКЛЮЧЕНИЕ К МАГАЗИНУ");
				break;

			case ActionState.bought:

				// Claiming applies the package, which adds the gold and marks the offer complited.
				NotificationButtonGreen applyButton = new NotificationButtonGreen ("Забрать",() =>
				{
					ApplayPackage();
				}).Style ("bottom:0.035sh;center:0px;width:0.4sh;").AppendTo (windowContainer) as NotificationButtonGreen;

				break;
			}

			return ret;
		}

		Package_Beginner storeProduct;
		void BuyRequest()
		{
			storeProduct.BuyRequest (PackageBought);
		}

		void PackageBought()
		{
			// Within this class bought lasts only until ApplayPackage sets complited on the next
			// step.
			paymentState = ActionState.bought;

			ApplayPackage ();
		}

		void ApplayPackage()
		{
			DB.Progress.PlayerState.AddGold (500);
			paymentState = ActionState.complited;
		}
	}
}
