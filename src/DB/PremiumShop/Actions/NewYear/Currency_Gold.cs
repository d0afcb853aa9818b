/*
 * Grants a New Year gold bundle. Applying the purchase shows five gold reward cards through
 * CustomCards. The base class then marks the action completed, ends the progress transaction and
 * saves.
 */
using System.Collections.Generic;
using DB.GUI.PremiumShop;
using DB.GUI.PremiumShop.Offers;
using DB.Progress;
using DB.Language;
using DB.GUI.QueueMessage;
using DB.Chest;
using LanteTra;

namespace DB.PremiumShop.Actions.NewYear {
    public class Currency_Gold : StoreProductAction {
        public Currency_Gold () : base ( ShopActionID.newYear_Currency_Gold, "Package.NY.Currency.Gold" ,
            ShopActionCollection.newYear_2019, false, BoughtType.multiplyTimeBuy, Sale.sale_65) {
        }
        public override string tileBackAsset {
            get { return "NY_Currency_Gold"; }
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
            // Five cards of 2000 gold each, 10000 gold in total.
            for (int a = 0; a < 5; a++) { 
                rewards.Add(new Progress.Rewards.Gold(2000));
            }
            new CustomCards(rewards, "_gold").Open(OpenChestSource.action, () => { });
            // Runs after the rewards are added, so they fall inside the atomic transaction that
            // the base method closes and saves.
            base.ApplayPackage();
        }
    }
}
