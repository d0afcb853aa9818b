/*
 * Grants a New Year money bundle. Applying the purchase builds four money reward cards and opens
 * them through CustomCards. The base class then marks the action completed, ends the progress
 * transaction and saves.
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
    public class Currency_Silver : StoreProductAction {
        public Currency_Silver () : base ( ShopActionID.newYear_Currency_Silver, "Package.NY.Currency.Silver" ,
            ShopActionCollection.newYear_2019, false, BoughtType.multiplyTimeBuy, Sale.sale_65 ) {

        }
        public override string tileBackAsset {
            get { return "NY_Currency_Silver"; }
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
            List<ProgressReward> rewards = new List<ProgressReward>(4);
            // Four cards of 500000 each, 2000000 in total.
            for (int a = 0; a < 4; a++) {
                rewards.Add(new Progress.Rewards.Money(500000));
            }
            new CustomCards(rewards, "_gold").Open(OpenChestSource.action, () => { });
            // Called last, so the granted money is committed by the transaction that the base
            // method ends and saves.
            base.ApplayPackage();
        }
    }
}
