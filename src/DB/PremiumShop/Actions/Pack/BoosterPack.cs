/*
 * Booster pack offer: applying it picks 3 or 4 boosters from a fixed pool of five T3 boosters,
 * splits ten units among them and opens them as a custom card chest. AddToRanndomIfAvailable adds
 * a factory for the pack to a random offer list when creation is allowed.
 */
using LanteTra;
using LanteTra.Common;
using System;
using UnityEngine;
using System.Collections.Generic;

using DB.Boosters;
using DB.PremiumShop.Actions;
using DB.GUI.PremiumShop.Offers;
using DB.Cards;
using DB.Chest;

namespace DB.PremiumShop.Actions.Pack
{
	public class BoosterPack : StoreProductAction
	{
        public BoosterPack() : base(ShopActionID.pack_boosters, "Package.Boosters")
		{
		}

		public override string tileBackAsset { get { return "booster_pack"; } }

		public override int nominalExireTime { get { return 60 * 60 * 24; } }
        public override TileSize tileSize { get { return TileSize.half; } }

        protected override void ApplayPackage()
		{
            var totalPool = new List<BoosterId> { BoosterId.car_sport_fuel_T3, BoosterId.car_nitro_capacity_T3, BoosterId.car_preheat_T3, BoosterId.pers_shifting_T3, BoosterId.pers_reaction_T3 };
			var uniqueCount = UnityEngine.Random.value < 0.5f ? 3 : 4;
			var boosters = new BoosterId[uniqueCount];
			var countList = new int[]{1, 1, 1, 1};

			for(var i = 0; i < uniqueCount; i++)
				boosters[i] = totalPool.ExtrudeRandom();

			// Each chosen booster starts with 1 unit, and the remaining 10 - uniqueCount units go
			// to random slots, so the counts always add up to 10. For example, with 3 boosters, 7
			// extra units are spread over slots 0 to 2.
			for(var i = 0; i < (10 - uniqueCount); i++)
				countList[UnityEngine.Random.Range(0, uniqueCount)]++;

			var chestCards = new List<Progress.ProgressReward>(50);

			for(var i = 0; i < uniqueCount; i++)
				chestCards.Add(new Progress.Rewards.Boosters(boosters[i], countList[i]));

			var chest = new CustomCards(chestCards, "_boosters");
			chest.Open(OpenChestSource.action, () => { });

			base.ApplayPackage();
		}
		
		public static void AddToRanndomIfAvailable(List<Func<ShopAction>> randomList)
		{
			// Returns without adding anything when CheckCreateAllowed rejects this package key.
			if(!CheckCreateAllowed<BoosterPack>("Package.Boosters"))
				return;

			randomList.Add(()=>new BoosterPack());
		}
	}
}
