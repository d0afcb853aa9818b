/*
 * Autodealer sale with the same six prefab IDs as RegionD_Cars_25, but it reports Sale.sale_50 for
 * them.
 */
namespace DB.PremiumShop.Actions.Sales.Autodealer
{
	public class RegionD_Cars_50 : AutodealerOffer, IAutodealerSale
	{
		public RegionD_Cars_50() : base(ShopActionID.cars_sale_RegionD_50, true,
			BoughtType.multiplyTimeBuy, Sale.sale_50)
		{ }

		/// <summary>
		/// Any other prefab ID falls through to Sale.fullPrice.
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
				return Sale.sale_50;
			}
			return Sale.fullPrice;
		}
	}
}
