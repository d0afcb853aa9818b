namespace DB.Environments
{
    /// <summary>
    /// Names the autosalon buttons compare a car price's sale with: none is a price without any
    /// sale (PremiumShop.Actions.Sale.fullPrice).
    /// </summary>
    public static class PriceSale
    {
        public const PremiumShop.Actions.Sale none = PremiumShop.Actions.Sale.fullPrice;
    }
}
