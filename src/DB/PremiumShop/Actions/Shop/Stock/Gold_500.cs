/*
 * Sells 500 gold as five reward cards opened through CustomCards. The base class then completes
 * the action, ends the progress transaction and saves. The static helper adds a factory to the
 * random shop list only when no Gold_500 instance exists yet.
 */
using System.Collections.Generic;
using DB.Chest;
using DB.GUI.PremiumShop.Offers;
using DB.Language;
using DB.GUI.QueueMessage;
using DB.Progress;
using DB.Progress.Rewards;
using LanteTra;

namespace DB.PremiumShop.Actions.Shop.Stock {
    public class Gold_500 : StoreProductAction {
        public Gold_500 () : base (
            ShopActionID.stock_gold_500, "Stock.Gold.500",
            ShopActionCollection.premium_shop, true, BoughtType.removeAfterBuy, Sale.fullPrice
        ) {
        }
        public override string tileBackAsset {
            get { return "stock_gold_500"; }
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
            List<ProgressReward> rewards = new List<ProgressReward>(5);
            // Five cards of 100 each, 5 * 100 = 500.
            for (int a = 0; a < 5; a++) { 
                rewards.Add(new Gold(100));
            }
            new CustomCards(rewards, "_gold").Open(OpenChestSource.action, () => { });
            base.ApplayPackage();
        }

        /// <summary>
        /// Registers a factory, so an instance is made only if this entry is picked; skipped while
        /// one already exists.
        /// </summary>
        public static void AddToRanndomIfAvailable (List<System.Func<ShopAction>> randomList) {
            if (!StoreProductAction.CheckCreateAllowed<Gold_500>("Stock.Gold.500"))
                return;
            randomList.Add(() => new Gold_500());
        }
    }
}
