/*
 * Base class for resource offers: a 36-hour in-game action with no tile.
 */
using System;
using LanteTra.UI;
namespace DB.PremiumShop.Actions.Sales.Resources
{
	public abstract class ResourceOffer : ShopAction
	{
		/// <summary>
		/// Resource offers carry no price sale of their own; the base always gets Sale.fullPrice.
		/// </summary>
		public ResourceOffer(ShopActionID id, bool temporal, BoughtType boughtType) : base(id, ShopActionCollection.ingameAction, 
			temporal, boughtType, Sale.fullPrice)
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
    }
}
