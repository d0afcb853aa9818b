namespace DB.PremiumShop.Actions
{
    public enum Sale
    {
        /// <summary>
        /// Each value is the number in its name, e.g. sale_75 is 75; fullPrice is 0.
        /// </summary>
        fullPrice = 0,
        /// <summary>
        /// No discount: the same value as fullPrice.
        /// </summary>
        none = fullPrice,
        sale_25 = 25,
        sale_50 = 50,
        sale_55=55,
        sale_65=65,
        sale_70 = 70,
        sale_75 = 75
    }
}
