/*
 * Sells twenty aluminium. Applying it shows four resource reward cards through CustomCards, then
 * lets the base class complete the action, end the transaction and save. The static helper adds a
 * factory to the random shop list only when no Aluminum_20 instance already exists.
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
    public class Aluminum_20 : StoreProductAction {
        public Aluminum_20 () : base (
            ShopActionID.resource_aluminum_20, "Resource.Aluminum.20",
            ShopActionCollection.premium_shop, true, BoughtType.removeAfterBuy, Sale.fullPrice
        ) {
        }
        public override string tileBackAsset {
            get { return "res_aluminum_20"; }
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
            // Four cards of 5 each, 20 in total; the list capacity of 5 is only a size hint.
            for (int a = 0; a < 4; a++) { 
                rewards.Add(new Progress.Rewards.Resources(ResourceID.aluminium, 5));
            }
            new CustomCards(rewards, "_resources").Open(OpenChestSource.action, () => { });
            base.ApplayPackage();
        }

        /// <summary>
        /// Gives nothing to the list if an instance is already present, so the random pick cannot
        /// create a second one.
        /// </summary>
        public static void AddToRanndomIfAvailable (List<System.Func<ShopAction>> randomList) {
            if (!StoreProductAction.CheckCreateAllowed<Aluminum_20>("Resource.Aluminum.20"))
                return;
            randomList.Add(() => new Aluminum_20());
        }
    }
}
