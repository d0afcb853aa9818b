/*
 * Autodealer sale that reports Sale.sale_25 for five listed car prefab IDs and Sale.fullPrice for
 * every other prefab.
 */
namespace DB.PremiumShop.Actions.Sales.Autodealer
{
	public class RegionC_Cars_25 : AutodealerOffer, IAutodealerSale
	{
		public RegionC_Cars_25() : base(ShopActionID.cars_sale_RegionC_25, true,
			BoughtType.multiplyTimeBuy, Sale.sale_25)
		{ }

		/// <summary>
		/// Plain membership test, so an unlisted prefab simply gets no discount.
		/// </summary>
		public Sale CheckCarModel(int prefabID)
		{
            if (prefabID == 92 || // stalion
                prefabID == 91 || //mustang
                prefabID == 5 || // mitsubishi
                prefabID == 7 || // gelendvagen
                prefabID == 40) // dodge
			{
				return Sale.sale_25;
			}
			return Sale.fullPrice;
		}
	}
}
