/*
 * Base class for gold-lot sale actions. Each one is an in-game collection action that lasts 36
 * hours and has no shop tile. Subclasses say which lots are discounted and which store product the
 * discount uses.
 */
using System;
using LanteTra.UI;
namespace DB.PremiumShop.Actions.Sales.Gold
{
	public abstract class GoldlotOffer : ShopAction
	{
		public GoldlotOffer(ShopActionID id, bool temporal, BoughtType boughtType, Sale sale = Sale.fullPrice):base(id, ShopActionCollection.ingameAction, temporal, boughtType, sale)
		{
		}

		public override int nominalExireTime
		{
			get { return 36*3600; }
		}

		public override GUI.PremiumShop.Offers.OfferTile CreateTile()
        {
			throw new System.NotImplementedException("AutodealerAction havent tile");
        }

		/// <summary>
		/// The base throws for every lot name; a sale that maps lots to a store product must
		/// override this.
		/// </summary>
		public virtual string GetIAP_SaleProduct(string lotName)
		{
			throw new System.NotImplementedException("Action "+this.ToString()+" cant by aplyaed to gold lot " + lotName);
		}
    }
}
