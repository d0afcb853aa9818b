/*
 * Autodealer sale with the same five prefab IDs as RegionC_Cars_25, but it reports Sale.sale_50
 * for them.
 */
namespace DB.PremiumShop.Actions.Sales.Autodealer
{
	public class RegionC_Cars_50 : AutodealerOffer, IAutodealerSale
	{
		public RegionC_Cars_50() : base(ShopActionID.cars_sale_RegionC_50, true,
			BoughtType.multiplyTimeBuy, Sale.sale_50)
		{ }

		/// <summary>
		/// Unlisted prefab IDs fall through to Sale.fullPrice, with no error for unknown values.
		/// </summary>
		public Sale CheckCarModel(int prefabID)
		{
            if (prefabID == 92 || // stalion
                prefabID == 91 || //mustang
                prefabID == 5 || // mitsubishi
                prefabID == 7 || // gelendvagen
                prefabID == 40) // dodge
			{
				return Sale.sale_50;
			}
			return Sale.fullPrice;
		}
	}
}
