/*
 * Autodealer sale that touches only prefab 21: it reports Sale.sale_75 for it and names the
 * matching sale store product.
 */
namespace DB.PremiumShop.Actions.Sales.Autodealer
{
    public class S2000_75 : AutodealerOffer, IAutodealerSale
    {
        public S2000_75() : base(ShopActionID.cars_sale_s2000_75, true,
            BoughtType.multiplyTimeBuy, Sale.sale_70)
        { }

        public Sale CheckCarModel(int prefabID)
        {
            if (prefabID == 21) // s2000
            {
                return Sale.sale_75;
            }
            return Sale.fullPrice;
        }

		/// <summary>
		/// Only prefab 21 gets a product string; any other prefab falls back to the base, which
		/// throws NotImplementedException.
		/// </summary>
		public override string GetIAP_SaleProduct(int prefabID)
		{
			if(prefabID == 21) // s2000
			{
                return "Car.S2000_Sale75";
			}
			return base.GetIAP_SaleProduct(prefabID);
		}
	}
}
