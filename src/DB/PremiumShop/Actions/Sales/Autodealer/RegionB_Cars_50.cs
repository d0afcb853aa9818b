/*
 * Autodealer sale that reports Sale.sale_50 for six listed car prefab IDs and Sale.fullPrice for
 * all others.
 */
using LanteTra.UI;

namespace DB.PremiumShop.Actions.Sales.Autodealer
{
	public class RegionB_Cars_50 : AutodealerOffer, IAutodealerSale
	{
		public RegionB_Cars_50() : base(ShopActionID.cars_sale_RegionB_50, true,
			BoughtType.multiplyTimeBuy, Sale.sale_50)
		{ }
        
		/// <summary>
		/// Any ID outside the listed six, including unknown or negative ones, falls through to
		/// Sale.fullPrice.
		/// </summary>
		public Sale CheckCarModel(int prefabID)
		{
            if (prefabID == 6 || // toyota_86
                prefabID == 14 || // honda_nsx
                prefabID == 12 || // s2000
                prefabID == 15 || // corvette
                prefabID == 13 || // chevroletCamaro
                prefabID == 4) // volksvagen_cutlass
			{
				return Sale.sale_50;
			}
			return Sale.fullPrice;
		}
	}
}
