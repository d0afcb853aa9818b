/*
 * Autodealer sale that reports Sale.sale_25 for six listed car prefab IDs and Sale.fullPrice for
 * all others.
 */
namespace DB.PremiumShop.Actions.Sales.Autodealer
{
	public class RegionD_Cars_25 : AutodealerOffer, IAutodealerSale
	{
		public RegionD_Cars_25() : base(ShopActionID.cars_sale_RegionD_25, true,
			BoughtType.multiplyTimeBuy, Sale.sale_25)
		{ }

		/// <summary>
		/// Unlisted IDs, including unknown or negative ones, return Sale.fullPrice.
		/// </summary>
		public Sale CheckCarModel(int prefabID)
		{
            if (prefabID == 9 || // sunbeam
                prefabID == 16 || //ferrari
                prefabID == 17 || // porsche
                prefabID == 18 || // lamborgini
                prefabID == 19 || // merc_S600
                prefabID == 10) // jaguarXJ
			{
                return Sale.sale_25;
			}
			return Sale.fullPrice;
		}
	}
}
