/*
 * Consumable store products for the seasonal bags, chests, currency packs and artist. Each
 * supplies only its store id, unified name and price value. None overrides BuyAction, so a
 * purchase runs only the base handler, which calls the completion callback passed to BuyRequest.
 */
using DB.Utils;
using DB.Cars;
using UnityEngine;
using DB.Online;
// using DB.GUI.Mail.Registry.Package.Assets; (no such namespace in this version)
using DB.Progress;

namespace DB.IAP.Products.NewYear
{
    public class PresentBags_Small : ConsumableProduct
    {
        public PresentBags_Small() : base("ny_bag_small", "Package.NY.Bag.Small", 20)
        {
        }
    }

    public class PresentBags_Medium : ConsumableProduct
    {
        public PresentBags_Medium() : base("ny_bag_medium", "Package.NY.Bag.Medium", 45)
        {
        }
    }

    public class PresentBags_Huge : ConsumableProduct
    {
        public PresentBags_Huge() : base("ny_bag_huge", "Package.NY.Bag.Huge", 75)
        {
        }
    }

    public class NewYear_ChestLegend : ConsumableProduct
    {
        public NewYear_ChestLegend() : base("ny_chest_leg", "Package.NY.Chest.Legend", 20)
        {
        }
    }

    public class NewYear_Chest_Epic : ConsumableProduct
    {
        public NewYear_Chest_Epic() : base("ny_chest_epic", "Package.NY.Chest.Epic", 30)
        {
        }

    }

    public class NewYear_Currency_Silver : ConsumableProduct
    {
        public NewYear_Currency_Silver() : base("ny_currency_silver", "Package.NY.Currency.Silver", 20)
        {
        }

    }

    public class NewYear_Currency_Gold : ConsumableProduct
    {
        public NewYear_Currency_Gold() : base("ny_currency_gold", "Package.NY.Currency.Gold", 20)
        {
        }

    }

    /// <summary>
    /// The price value can be fractional, as 3.5 here, because StoreProduct keeps it as a float.
    /// </summary>
    public class NewYear_Artist : ConsumableProduct
    {
        public NewYear_Artist() : base("ny_artist", "Package.NY.Artist", 3.5f)
        {
        }

    }

}
