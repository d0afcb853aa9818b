/*
 * Sells a region pack. Applying it adds 1000 gold and 100000 silver and opens a Shop_Epic_T2 chest
 * with a random seed. The base class then completes the action, ends the progress transaction and
 * saves.
 */
using DB.Chest;
using DB.GUI.PremiumShop.Offers;
using DB.Progress;
using LanteTra;
using UnityEngine;

namespace DB.PremiumShop.Actions.Shop.Pack {
    public class Region_2 : StoreProductAction {
        public Region_2 () : base (
            ShopActionID.pack_region_2, "Package.Region.2",
            ShopActionCollection.premium_shop, true, BoughtType.removeAfterBuy, Sale.fullPrice
        ) {

        }
        public override string tileBackAsset {
            get { return "pack_region_2"; }
        }
        
        public override int nominalExireTime {
            get {
                return Services.timer._1day;
            }
        }
        
        public override TileSize tileSize {
            get {
                return TileSize.half;
            }
        }

        

        protected override void ApplayPackage () {
            PlayerState.AddGold(1000);
            PlayerState.AddSilver(100000, CurrencyStream.unknown_In);
            new Shop_Epic_T2(Random.Range(0, int.MaxValue)).Open(OpenChestSource.action, () => { });
            // Last, so all three grants fall inside the transaction that the base method commits.
            base.ApplayPackage();
        }
    }
}
