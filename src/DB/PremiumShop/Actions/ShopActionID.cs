/*
 * Shop action ids grouped in ranges: 1 for misk_nigration_12, the 100s for cars and car sales, the
 * 200s for packs, the 300s for resources, the 400s for gold stock, and the 500s for seasonal
 * offers. Some numbers inside a range, such as 505 and 525, have no member. undefined is 0, the
 * default.
 */
namespace DB.PremiumShop.Actions
{
    public enum ShopActionID
    {
        undefined = 0,
        misk_nigration_12 = 1,

        /// <summary>
        /// Car offers take 101 to 104, and car sales start at 140.
        /// </summary>
        cars_gt86 = 101,
        cars_NSX = 102,
        cars_Corvette = 103,
        /// <summary>
        /// The old beginner offers' ids (Cars/Mustang.cs, Pakage/Beginner.cs); no Create case
        /// builds them.
        /// </summary>
        cars_mustang = 104,
        cars_sale_gold_topLot_75 = 140,

        cars_sale_RegionB_50 = 150,
        cars_sale_RegionC_50 = 151,
        cars_sale_RegionC_25 = 152,
        cars_sale_RegionD_25 = 153,
        cars_sale_RegionD_50 = 154,

        cars_sale_s2000_75 = 160,
        cars_sale_resourced_double= 170,

        

        pack_boosters = 201,
        pack_region_2 = 202,
        pack_chest_1 = 203,
        pakage_beginner = 204,

        resource_metall_20 = 301,
        resource_aluminum_20 = 302,
        resource_plastic_10 = 303,
        resource_pack_1 = 304,

        stock_gold_500 = 401,
        stock_gold_2500 = 402,
        /// <summary>
        /// New year items take 501 to 509 and feb2018 items 521 to 529, with the same last digit
        /// for the same item, such as 1 for Bag_Small and 9 for Artist.
        /// </summary>
        newYear_Bag_Small = 501,
        newYear_Bag_Medium = 502,
        newYear_Bag_Huge = 503,
        newYear_Chest_Leg = 504,
        newYear_Chest_Epic = 506,
        newYear_Currency_Gold = 507,
        newYear_Currency_Silver = 508,
        newYear_Artist = 509,

        feb2018_Bag_Small = 521,
        feb2018_Bag_Medium = 522,
        feb2018_Bag_Huge = 523,
        feb2018_Chest_Leg = 524,
        feb2018_Chest_Epic = 526,
        feb2018_Currency_Gold = 527,
        feb2018_Currency_Silver = 528,
        feb2018_Artist = 529,

        easter2018_Ingame = 530,

        april_Ingame_50 = 531,
        april_Ingame_75 = 532
    }
}
