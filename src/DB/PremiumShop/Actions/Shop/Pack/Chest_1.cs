/*
 * Sells a chest pack. Applying it adds 300 gold and opens a Shop_Legend_T2 chest seeded with a
 * random value. The base class then completes the action, ends the progress transaction and saves.
 * The static helper registers a factory for the random shop list only when no Chest_1 instance
 * exists.
 */
using DB.Chest;
using DB.GUI.PremiumShop.Offers;
using DB.Progress;
using LanteTra;
using UnityEngine;

namespace DB.PremiumShop.Actions.Shop.Pack {
    public class Chest_1 : StoreProductAction {
        public Chest_1 () : base (
            ShopActionID.pack_chest_1, "Package.Chest.1",
            ShopActionCollection.premium_shop, true, BoughtType.removeAfterBuy, Sale.fullPrice
        ) {
        }
        public override string tileBackAsset {
            get { return "pack_chest_1"; }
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
            PlayerState.AddGold(300);
            // The seed is drawn from 0 to int.MaxValue - 1, since Unity's integer Random.Range
            // excludes the upper bound.
            new Shop_Legend_T2(Random.Range(0, int.MaxValue)).Open(OpenChestSource.action, () => { });
            base.ApplayPackage();
        }
        
        public static void AddToRanndomIfAvailable (System.Collections.Generic.List<System.Func<ShopAction>> randomList) {
            if (!StoreProductAction.CheckCreateAllowed<Chest_1>("Package.Chest.1"))
                return;
            randomList.Add(() => new Chest_1());
        }
    }
}
