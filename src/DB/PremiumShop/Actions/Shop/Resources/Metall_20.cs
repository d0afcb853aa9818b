/*
 * Sells twenty metall. Applying it shows four resource reward cards through CustomCards, then lets
 * the base class complete the action, end the transaction and save. The static helper adds a
 * factory to the random shop list only when no Metall_20 instance already exists.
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
    public class Metall_20 : StoreProductAction {
        public Metall_20 () : base (
            ShopActionID.resource_metall_20, "Resource.Metall.20",
            ShopActionCollection.premium_shop, true, BoughtType.removeAfterBuy, Sale.fullPrice
        ) {
        }
        public override string tileBackAsset {
            get { return "res_metall_20"; }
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
            // Four cards of 5 each, 20 in total; the capacity of 5 is only a hint.
            for (int a = 0; a < 4; a++) { 
                rewards.Add(new Progress.Rewards.Resources(ResourceID.metall, 5));
            }
            new CustomCards(rewards, "_resources").Open(OpenChestSource.action, () => { });
            base.ApplayPackage();
        }
        
        /// <summary>
        /// Skips adding when an instance exists, so the random list cannot produce a duplicate.
        /// </summary>
        public static void AddToRanndomIfAvailable (List<System.Func<ShopAction>> randomList) {
            if (!StoreProductAction.CheckCreateAllowed<Metall_20>("Resource.Metall.20"))
                return;
            randomList.Add(() => new Metall_20());
        }
    }
}
