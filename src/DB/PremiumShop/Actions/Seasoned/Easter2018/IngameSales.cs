/*
 * Seasonal all-in-one sale action that ShopAction.Create builds from easter2018_Ingame. It reports
 * Sale.sale_75 for car prefab 21 and the Gold.Set_6 lot, Sale.sale_50 for every chest type, and a
 * resource count of 2 for every resource. Its expiry counts down to a fixed calendar moment, and
 * it is also temporal, so UpdateManager removes it once that moment passes.
 */
using System;
using LanteTra.UI;
using Metrix;
using DB.GUI.PremiumShop.Offers;
using DB.Chest;

namespace DB.PremiumShop.Actions.Seasoned.Easter2018
{
    /// <summary>
    /// Its collection is easter_2018, which Load does not restore. It is also flagged dontSave.
    /// </summary>
    public class IngameSales : ShopAction, Sales.Autodealer.IAutodealerSale, 
        Sales.Resources.IResourcesSale, Sales.Chests.IChestsSale, Sales.Gold.IGoldlotSale
    {
        private int endingTime;

        public IngameSales() : base(ShopActionID.easter2018_Ingame, ShopActionCollection.easter_2018, true,
                    BoughtType.multiplyTimeBuy, Sale.fullPrice)
        {            
            // Because of this flag, Save writes nothing for it even while it is in the list.
            SetFlag(Flags.dontSave);
		}

        public override OfferTile CreateTile()
        {
            throw new NotImplementedException();
        }

        public override string tileBackAsset
        {
            get
            {
                return "F18_Artist";
            }
        }

        public override int nominalExireTime
        {
            get
            {
                DateTime t = new DateTime(2018, 4, 11);
                // Seconds between now and a fixed moment, recomputed on every read. Once the
                // moment is past the result is negative, so an action added then expires on
                // UpdateManager's next pass.
                return (int)t.Subtract(DateTime.UtcNow).TotalSeconds;
            }
        }

        public override TileSize tileSize
        {
            get
            {
                return TileSize.tall;
            }
        }

        public Sale CheckCarModel(int prefabID)
        {
			if (prefabID == 21) // s2000
			{
				// Only prefab 21 is discounted; every other prefab gets Sale.fullPrice.
				return Sale.sale_75;
			}
			return Sale.fullPrice;
        }

        /// <summary>
        /// Explicit implementation, callable only through IAutodealerSale. Other prefabs get
        /// string.Empty, not an exception.
        /// </summary>
        string Sales.Autodealer.IAutodealerSale.GetIAP_SaleProduct(int prefabID)
        {
			if (prefabID == 21) // s2000
			{
                return "Car.S2000_Sale75";
			}
            return string.Empty;
        }

        /// <summary>
        /// Every resource gets the count 2.
        /// </summary>
        int Sales.Resources.IResourcesSale.CheckCarResourceCount(ResourceID resourceID)
        {
            return 2;
        }

        public Sale CheckChestSale(ChestType chestType)
        {
            // Every chest type gets Sale.sale_50 regardless of chestType.
            return Sale.sale_50;
        }

        Sale Sales.Gold.IGoldlotSale.CheckLot(string lotName)
        {
            if (lotName == "Gold.Set_6")
                return Sale.sale_75;
            return Sale.fullPrice;
        }

        /// <summary>
        /// Returns this product for any lot name; CheckLot limits the discount to Gold.Set_6.
        /// </summary>
        string Sales.Gold.IGoldlotSale.GetIAP_SaleProduct(string lotName)
        {
            return "gold_set_6_sale75";
        }
    }
}
