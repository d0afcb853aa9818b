/*
 * Gold-lot sale that reports Sale.sale_75 only for the Gold.Set_6 lot and Sale.fullPrice for every
 * other lot name.
 */
namespace DB.PremiumShop.Actions.Sales.Gold
{
    public class TogLot75 : GoldlotOffer, IGoldlotSale
    {
        public TogLot75() : base(ShopActionID.cars_sale_gold_topLot_75, true,
            BoughtType.multiplyTimeBuy, Sale.sale_75)
        { }

        public Sale CheckLot(string lotName)
        {
            if (lotName == "Gold.Set_6")
            {
                return Sale.sale_75;
            }
            return Sale.fullPrice;
        }

		/// <summary>
		/// Returns one fixed product whatever lotName is; only CheckLot decides which lots are
		/// discounted.
		/// </summary>
		public override string GetIAP_SaleProduct(string lotName)
		{
            return "gold_set_6_sale75";
		}
	}
}
