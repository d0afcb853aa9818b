/*
 * Sells a mixed resource pack. Applying it shows three cards, with 20 each of metall, aluminium
 * and plastic, 60 units in all. The base class then completes the action, ends the transaction and
 * saves. The static helper offers a factory to the random shop list only when no Pack_1 instance
 * exists yet.
 */
using System.Collections.Generic;
using DB.Chest;
using DB.GUI.PremiumShop.Offers;
using DB.Language;
using DB.GUI.QueueMessage;
using DB.Progress;
using DB.Progress.Rewards;
using LanteTra;

namespace DB.PremiumShop.Actions.Shop.Resources {
    public class Pack_1 : StoreProductAction {
        public Pack_1 () : base (
            ShopActionID.resource_pack_1, "Resource.Pack.1",
            ShopActionCollection.premium_shop, true, BoughtType.removeAfterBuy, Sale.fullPrice
        ) {
        }
        public override string tileBackAsset {
            get { return "res_pack_1"; }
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
            List<ProgressReward> rewards   = new List<ProgressReward>(5);

            // One card per resource kind, each holding the full 20, unlike the single-resource
            // packs that split amounts over several cards.
            rewards.Add(new Progress.Rewards.Resources(ResourceID.metall, 20));
            rewards.Add(new Progress.Rewards.Resources(ResourceID.aluminium, 20));
            rewards.Add(new Progress.Rewards.Resources(ResourceID.plastic, 20));

            new CustomCards(rewards, "_resources").Open(OpenChestSource.action, () => { });
            base.ApplayPackage();
        }

        /// <summary>
        /// Adds nothing if a Pack_1 is already active, keeping at most one instance from this path.
        /// </summary>
        public static void AddToRanndomIfAvailable (List<System.Func<ShopAction>> randomList) {
            if (!StoreProductAction.CheckCreateAllowed<Pack_1>("Resource.Pack.1"))
                return;
            randomList.Add(() => new Pack_1());
        }
    }
}
