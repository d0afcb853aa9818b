/*
 * Shows the premium-gold shop page. The constructor records itself in the static current property,
 * collects gold sale actions into goldSales, and lays out six GoldLot tiles by product key.
 */
using System.Collections.Generic;
using DB;
using DB.GUI;
using DB.IAP;
using DB.Progress;
using LanteTra.SaveSystem;
using LanteTra.UI;

using UnityEngine;

namespace DB.GUI.PremiumShop
{
	public class GoldPartition : Partition
	{
		public List<DB.PremiumShop.Actions.Sales.Gold.IGoldlotSale> goldSales;

		public static GoldPartition current
		{
			get;
			private set;
		}

		public GoldPartition(Shop owner) : base(owner, ShopPartition.gold)
		{
			current  = this;

			goldSales = DB.PremiumShop.Actions.ShopAction.GetActionsByType<DB.PremiumShop.Actions.Sales.Gold.IGoldlotSale>();

			StoreManager.ProcessProducts(s =>
			                             {

			                             });

			ShowLots();
		}

		void ShowLots()
		{
			// Nothing is added once the partition has been removed.
			if (removed)
				return;
			
			// w is the column spacing and h the margin, both in screen heights. The three columns
			// sit at centre offsets -w, 0 and w; the first row is h below the top and the second h
			// above the bottom.
			float w = 0.305f;
			float h = 0.042f;

			Element lot = new GoldLot("Gold.Set_1").AppendTo(this);
			lot.center = new ScreenHeight(-w);
			lot.top = new ScreenHeight(h);

			lot = new GoldLot("Gold.Set_2").AppendTo(this);
			lot.center = new ScreenHeight(0);
			lot.top = new ScreenHeight(h);

			lot = new GoldLot("Gold.Set_3").AppendTo(this);
			lot.center = new ScreenHeight(w);
			lot.top = new ScreenHeight(h);

			lot = new GoldLot("Gold.Set_4").AppendTo(this);
			lot.center = new ScreenHeight(-w);
			lot.bottom = new ScreenHeight(h);

			lot = new GoldLot("Gold.Set_5").AppendTo(this);
			lot.center = new ScreenHeight(0);
			lot.bottom = new ScreenHeight(h);

			lot = new GoldLot("Gold.Set_6").AppendTo(this);
			lot.center = new ScreenHeight(w);
			lot.bottom = new ScreenHeight(h);
		}
	}
}
