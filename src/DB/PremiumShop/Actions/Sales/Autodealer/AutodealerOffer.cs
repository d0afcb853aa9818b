/*
 * Base class for autodealer sale actions. Each one is an in-game collection action that lasts 36
 * hours and has no shop tile. A sale reports its discount per car prefab and may map that prefab
 * to a sale store product.
 */
using System;
using LanteTra.UI;

namespace DB.PremiumShop.Actions.Sales.Autodealer
{
	public abstract class AutodealerOffer : ShopAction
	{
        public AutodealerOffer(ShopActionID id, bool temporal, BoughtType boughtType, Sale sale = Sale.fullPrice) : base(id, ShopActionCollection.ingameAction, temporal, boughtType, sale)
        {
        }

		public override int nominalExireTime
		{
			// 36 * 3600 = 129600, which is 36 hours counted in seconds; Initialization adds it to
			// the current local time.
			get { return 36*3600; }
		}

        public override GUI.PremiumShop.Offers.OfferTile CreateTile()
        {
			throw new System.NotImplementedException("AutodealerAction havent tile");
        }

		/// <summary>
		/// Only sales that have a discounted store product for a prefab override this; the base
		/// throws for every prefab.
		/// </summary>
		public virtual string GetIAP_SaleProduct(int prefabID)
		{
			throw new System.NotImplementedException("Action " + this.ToString() + " cant by aplyaed to store buy car for " + prefabID);
		}
    }
}
