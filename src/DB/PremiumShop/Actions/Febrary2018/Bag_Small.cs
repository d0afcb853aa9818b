/*
 * Applying this small bundle grants 2200 gold, 10 each of metall, aluminium and plastic, and
 * either three or four random boosters whose stacks add up to 20. All of them appear in one
 * CustomCards reveal. After the reveal closes, a Shop_Legend_T4 chest opens, and the base
 * ApplayPackage runs from that chest's close callback. This bundle has no cars, no account change
 * and no preview.
 */
using System.Collections.Generic;
using DB.Boosters;
using DB.Chest;
using DB.GUI.PremiumShop.Offers;
using DB.Progress;
using DB.Progress.Rewards;
using LanteTra.Common;
using UnityEngine;

namespace DB.PremiumShop.Actions.Febrary2018
{
    public class Bag_Small : StoreProductAction
    {

    	public Bag_Small() : base(ShopActionID.feb2018_Bag_Small, "Package.NY.Bag.Small", ShopActionCollection.febrary_2018, 
            false, BoughtType.blockAfterBuy, Sale.sale_50)
    	{
    	}

	    public override string tileBackAsset
	    {
		    get { return "F18_Bag_Small"; }
	    }

	    public override int nominalExireTime
	    {
		    get { return 86400; }
	    }

	    public override TileSize tileSize
	    {
		    get { return TileSize.full; }
	    }
	    
	    protected override void ApplayPackage()
        {         
	        List<ProgressReward> rewards = new List<ProgressReward>(5);
            rewards.Add(new Gold(2200));
            rewards.Add(new DB.Progress.Rewards.Resources(ResourceID.metall, 10));
            rewards.Add(new DB.Progress.Rewards.Resources(ResourceID.aluminium, 10));
            rewards.Add(new DB.Progress.Rewards.Resources(ResourceID.plastic, 10));

            List<BoosterId> boostersSource = new List<BoosterId>
            {
                BoosterId.car_sport_fuel_T3,
                BoosterId.car_nitro_capacity_T3,
                BoosterId.car_preheat_T3,
                BoosterId.pers_shifting_T3,
                BoosterId.pers_reaction_T3
            };
            // Random.value lies in [0, 1], so about half of purchases get 3 booster types and the
            // rest get 4.
            int boostTypesCount = Random.value < 0.5f ? 3 : 4;
            BoosterId[] boosters = new BoosterId[boostTypesCount];
            // The array always has four slots. With 3 types, slot 3 keeps its initial 1 but is
            // never read, because the loops below stop at boostTypesCount. Worked case for 3
            // types: 20 - 3 = 17 units go to slots 0..2, so those three stacks sum to 20. With 4
            // types, 16 units spread over four slots.
            int[] stacks = new int[] {1, 1, 1, 1};
            for (int i = 0; i < boostTypesCount; i++)
                boosters[i] = boostersSource.ExtrudeRandom();
            for (int i = 0; i < (20 - boostTypesCount); i++)
                stacks[Random.Range(0, boostTypesCount)] += 1;
            for (int i = 0; i < boostTypesCount; i++)
                rewards.Add(new DB.Progress.Rewards.Boosters(boosters[i], stacks[i]));
            
            // base.ApplayPackage is nested two callbacks deep, so it runs only after the reveal
            // and then the legend chest have both been closed.
            new CustomCards(rewards, "_gold").Open(OpenChestSource.action,
                ()
                    =>
            {
                new Shop_Legend_T4(Random.Range(0, int.MaxValue)).Open(OpenChestSource.action, () =>
            	{ 
            		base.ApplayPackage();
            	});
            });
        }
    }
}
