/*
 * Applying this medium bundle grants 3500 gold, 20 each of metall, aluminium and plastic, and four
 * random boosters whose stacks total 40. It also adds two cars to ownership and sets the silver
 * account type. The card rewards appear in a CustomCards reveal. A Shop_Legend_T4 chest follows
 * when the reveal closes, and the base ApplayPackage runs when that chest closes. PreviewAction
 * offers a temporary test drive of driver.nsx.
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

namespace DB.PremiumShop.Actions.NewYear
{
    using Car = DB.Cars.Car;
    public class Bag_Medium : StoreProductAction
    {

    	public Bag_Medium() : base(ShopActionID.newYear_Bag_Medium, "Package.NY.Bag.Medium", ShopActionCollection.newYear_2019, false, 
            BoughtType.blockAfterBuy, Sale.sale_50)
    	{
    	}

	    public override string tileBackAsset
	    {
		    get { return "NY_Bag_Medium"; }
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
	    /// The preview instance is separate from the one granted on purchase. The callback removes
	    /// it once the test drive reports completion.
	    /// </summary>
	    public override void PreviewAction()
	    {
		    Car car = new Car(CarDefenition.ParceInstanceDefinitionFromResource("carsInstance/package/driver.nsx", null, -1),
                Environment.current);
            Drag.StartTestdrive(car, () => { car.Remove(); });
	    }
        
	    protected override void ApplayPackage()
        {         
	        // Gold, resources and boosters go to the reveal. The two cars and the account change
	        // are applied directly, outside this list.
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
            // Four slots are filled from the five-entry pool by calling ExtrudeRandom four times.
            int boostTypesCount = 4;
            BoosterId[] boosters = new BoosterId[boostTypesCount];
            // Stacks start at 1 each, and then 40 - 4 = 36 units are scattered over slots 0..3.
            // The total is always 40, for example 10 + 8 + 11 + 11, with every stack at least 1.
            int[] stacks = new int[] {1, 1, 1, 1};
            for (int i = 0; i < boostTypesCount; i++)
                boosters[i] = boostersSource.ExtrudeRandom();
            for (int i = 0; i < (40 - boostTypesCount); i++)
                stacks[UnityEngine.Random.Range(0, boostTypesCount)] += 1;
            for (int i = 0; i < boostTypesCount; i++)
                rewards.Add(new DB.Progress.Rewards.Boosters(boosters[i], stacks[i]));

            // The car variable is reassigned after the first AddToOwning. Both cars are owned
            // before the reveal opens.
            Car car = new Car(CarDefenition.ParceInstanceDefinitionFromResource("carsInstance/package/beginner.gt86",null, -1),
                Environment.current);
            Car.AddToOwning(car);
            car = new Car(CarDefenition.ParceInstanceDefinitionFromResource("carsInstance/package/driver.nsx",null, -1),
                Environment.current);
            Car.AddToOwning(car);
            // The silver account type is set before any UI appears and does not depend on the
            // chests.
            PlayerState.SetAccauntType(AccauntType.silver);

            // The reveal's close callback opens the legend chest with a random integer in [0,
            // int.MaxValue). Only that chest's close callback calls base.ApplayPackage.
            new CustomCards(rewards, "_gold").Open(OpenChestSource.action, ()
                =>
            {
                new Shop_Legend_T4(UnityEngine.Random.Range(0, int.MaxValue)).Open(OpenChestSource.action, ()
                    => { base.ApplayPackage(); });
            });
        }
    }
}
