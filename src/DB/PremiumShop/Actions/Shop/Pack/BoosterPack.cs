/*
 * Grants a random booster bundle. Three or four boosters are taken by ExtrudeRandom from a pool of
 * five tier-3 boosters, and twenty units are spread over the taken slots. The result is shown as
 * reward cards, and then the base class commits and saves. The static helper offers a factory for
 * the random shop list only when no BoosterPack instance exists yet.
 */
using System.Collections.Generic;
using DB.Boosters;
using DB.Chest;
// using DB.Common; (no such namespace in this version)
using DB.GUI.PremiumShop.Offers;
using DB.Progress;
using DB.Progress.Rewards;
using LanteTra;
using LanteTra.Common;
using UnityEngine;

namespace DB.PremiumShop.Actions.Shop.Pack {
    public class BoosterPack : StoreProductAction {
        
        public BoosterPack () : base (
            ShopActionID.pack_boosters, "Package.Boosters",
            ShopActionCollection.premium_shop, true, BoughtType.removeAfterBuy, Sale.fullPrice
        ) {
        }
        public override string tileBackAsset {
            get { return "booster_pack"; }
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
            List<BoosterId> pullingBoosters = new List<BoosterId> {
                BoosterId.car_sport_fuel_T3,
                BoosterId.car_nitro_capacity_T3,
                BoosterId.car_preheat_T3,
                BoosterId.pers_shifting_T3,
                BoosterId.pers_reaction_T3
            };
            
            // Even odds of three or four booster kinds.
            int g = Random.value < 0.5f ? 3 : 4;
            var boosters = new BoosterId[g];
            // Four slots, so either count fits; each slot starts with one unit.
            var storages = new int[] { 1, 1, 1, 1 };
            for (int a = 0; a < g ; a++) {
                boosters[a] = pullingBoosters.ExtrudeRandom();
            }
            // Adds 20 - g units to randomly chosen slots among the first g. Those slots always sum
            // to 20: with g = 3, 17 extra units go to slots 0 to 2, and slot 3 is left unused.
            for (int a = 0; a < 20 - g; a++) {
                storages[Random.Range(0, g)]++;
            }
            List<ProgressReward> rewards = new List<ProgressReward>(50);
            for (int a = 0; a < g; a++) {
                rewards.Add(new Progress.Rewards.Boosters(boosters[a], storages[a]));
            }
            new CustomCards(rewards, "_boosters").Open(OpenChestSource.action, () => { });
            base.ApplayPackage();
        }

        /// <summary>
        /// Adds a factory rather than an instance, so the pack is built only if the random list
        /// picks it.
        /// </summary>
        public static void AddToRanndomIfAvailable (List<System.Func<ShopAction>> randomList) {
            if (!StoreProductAction.CheckCreateAllowed<BoosterPack>("Package.Boosters"))
                return;
            randomList.Add(() => new BoosterPack());
        }
    }
}
