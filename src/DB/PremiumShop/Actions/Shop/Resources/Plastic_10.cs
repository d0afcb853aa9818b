/*
 * Sells ten plastic split over three reward cards. Applying it opens them through CustomCards,
 * then lets the base class complete the action, end the progress transaction and save. The static
 * helper adds a factory to the random shop list only when no Plastic_10 instance already exists.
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
    public class Plastic_10 : StoreProductAction {
        public Plastic_10 () : base (
            ShopActionID.resource_plastic_10, "Resource.Plastic.10",
            ShopActionCollection.premium_shop, true, BoughtType.removeAfterBuy, Sale.fullPrice
        ) {
        }
        public override string tileBackAsset {
            get { return "res_plastic_10"; }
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

            // The three cards hold 3 + 4 + 3 = 10 plastic, which matches the product name.
            rewards.Add(new Progress.Rewards.Resources(ResourceID.plastic, 3));
            rewards.Add(new Progress.Rewards.Resources(ResourceID.plastic, 4));
            rewards.Add(new Progress.Rewards.Resources(ResourceID.plastic, 3));

            new CustomCards(rewards, "_resources").Open(OpenChestSource.action, () => { });
            base.ApplayPackage();
        }

        /// <summary>
        /// The existence check stops a second Plastic_10 from entering the random selection.
        /// </summary>
        public static void AddToRanndomIfAvailable (List<System.Func<ShopAction>> randomList) {
            if (!StoreProductAction.CheckCreateAllowed<Plastic_10>("Resource.Plastic.10"))
                return;
            randomList.Add(() => new Plastic_10());
        }
    }
}
