/*
 * Applying this medium bundle grants 3500 gold, 20 each of metall, aluminium and plastic, and four
 * boosters chosen at random whose stacks add up to 40. It also adds two cars to ownership and sets
 * the silver account type. The card rewards appear in a CustomCards reveal. When that closes, a
 * Shop_Legend_T4 chest opens, and its close callback runs the base ApplayPackage. PreviewAction
 * offers a temporary test drive of the driver.nsx car, which the same method later grants.
 */
using System.Collections.Generic;
using DB.Boosters;
using DB.Cars;
using DB.Chest;
using DB.Environments.Races;
using DB.GUI.PremiumShop.Offers;
using DB.Progress;
using DB.Progress.Rewards;
using LanteTra;
using LanteTra.Common;
using UnityEngine;

namespace DB.PremiumShop.Actions.Febrary2018
{
    using Car = DB.Cars.Car;
    public class Bag_Medium : StoreProductAction
    {

    	public Bag_Medium() : base(ShopActionID.feb2018_Bag_Medium, "Package.NY.Bag.Medium", ShopActionCollection.febrary_2018, 
            false, BoughtType.blockAfterBuy, Sale.sale_50)
    	{
    	}

	    public override string tileBackAsset
	    {
		    get { return "F18_Bag_Medium"; }
	    }

	    public override int nominalExireTime
	    {
		    get { return 86400; }
	    }

	    public override TileSize tileSize
	    {
		    get { return TileSize.huge; }
	    }

	    public override bool hasPreview
	    {
		    get { return true; }
	    }

	    /// <summary>
	    /// The previewed car is a separate instance from the one granted on purchase. The callback
	    /// removes it once StartTestdrive signals the end of the drive.
	    /// </summary>
	    public override void PreviewAction()
	    {
		    Car car = new Car(CarDefenition.ParceInstanceDefinitionFromResource("carsInstance/package/driver.nsx", null, -1),
                Environment.current);
            Drag.StartTestdrive(car, () => { car.Remove(); });
	    }
	    
	    protected override void ApplayPackage()
        {         
	        // Only gold, resources and boosters go into this list for the card reveal. The cars
	        // and the account change are applied directly below.
	        List<ProgressReward> rewards = new List<ProgressReward>(5);
            rewards.Add(new Gold(3500));
            rewards.Add(new DB.Progress.Rewards.Resources(ResourceID.metall, 20));
            rewards.Add(new DB.Progress.Rewards.Resources(ResourceID.aluminium, 20));
            rewards.Add(new DB.Progress.Rewards.Resources(ResourceID.plastic, 20));

            List<BoosterId> boostersSource = new List<BoosterId>
            {
                BoosterId.car_sport_fuel_T3,
                BoosterId.car_nitro_capacity_T3,
                BoosterId.car_preheat_T3,
                BoosterId.pers_shifting_T3,
                BoosterId.pers_reaction_T3
            };
            // Four distinct slots are filled from the five-entry pool by four calls to
            // ExtrudeRandom.
            int boostTypesCount = 4;
            BoosterId[] boosters = new BoosterId[boostTypesCount];
            // Each stack starts at 1, and the loop then spreads 40 - 4 = 36 more units over slots
            // 0..3 at random, with the upper bound of Range exclusive. The sum is therefore always
            // 40, for example 12 + 9 + 10 + 9, and no stack is below 1.
            int[] stacks = new int[] {1, 1, 1, 1};
            for (int i = 0; i < boostTypesCount; i++)
                boosters[i] = boostersSource.ExtrudeRandom();
            for (int i = 0; i < (40 - boostTypesCount); i++)
                stacks[UnityEngine.Random.Range(0, boostTypesCount)] += 1;
            for (int i = 0; i < boostTypesCount; i++)
                rewards.Add(new DB.Progress.Rewards.Boosters(boosters[i], stacks[i]));

            // The beginner.gt86 and driver.nsx cars are owned as soon as this runs, before the
            // cards appear. The variable car is reassigned after the first AddToOwning.
            Car car = new Car(CarDefenition.ParceInstanceDefinitionFromResource("carsInstance/package/beginner.gt86",null, -1),
                Environment.current);
            Car.AddToOwning(car);
            car = new Car(CarDefenition.ParceInstanceDefinitionFromResource("carsInstance/package/driver.nsx",null, -1),
                Environment.current);
            Car.AddToOwning(car);
            // The silver account type is applied here, before any UI opens, and it does not wait
            // for the chests.
            PlayerState.SetAccauntType(AccauntType.silver);

            // The reveal's close callback opens the legend chest with a random integer in [0,
            // int.MaxValue). That chest's close callback is the only place that calls
            // base.ApplayPackage.
            new CustomCards(rewards, "_gold").Open(OpenChestSource.action, ()
                =>
            {
                new Shop_Legend_T4(UnityEngine.Random.Range(0, int.MaxValue)).Open(OpenChestSource.action, ()
                    =>
                {
                    base.ApplayPackage();
                });
            });
        }
    }
}
