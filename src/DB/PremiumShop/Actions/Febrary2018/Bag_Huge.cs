/*
 * Applying this large bundle grants two 5000-gold rewards, four boosters chosen at random whose
 * stacks add up to 100, three cars added straight to ownership, and the gold account type. The
 * gold and booster rewards are shown as a CustomCards reveal. When that closes, a Shop_Epic_T4
 * chest opens, and the base ApplayPackage runs only when the chest is closed. PreviewAction lets
 * the player test-drive the profi.corvet car before buying, and that temporary car is removed
 * afterwards.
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
    public class Bag_Huge : StoreProductAction
    {

    	public Bag_Huge() : base(ShopActionID.feb2018_Bag_Huge, "Package.NY.Bag.Huge", ShopActionCollection.febrary_2018, 
            false, BoughtType.blockAfterBuy, Sale.sale_65)
    	{
    	}

	    public override string tileBackAsset
	    {
		    get { return "F18_Bag_Huge"; }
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
	    /// Builds a throwaway car from the same resource that ApplayPackage grants as the third
	    /// car. StartTestdrive invokes the lambda at the end, and the lambda calls car.Remove(), so
	    /// this preview car is not kept.
	    /// </summary>
	    public override void PreviewAction()
	    {
		    Car car = new Car(CarDefenition.ParceInstanceDefinitionFromResource("carsInstance/package/profi.corvet", null, -1),
                Environment.current);
            Drag.StartTestdrive(car, () => { car.Remove(); });
	    }
	    
	    protected override void ApplayPackage()
        {         
	        // Holds only the card rewards, meaning gold and boosters. Cars and the account type
	        // are applied directly further down and never pass through this list.
	        List<ProgressReward> rewards = new List<ProgressReward>(5);
            rewards.Add(new Gold(5000));
            rewards.Add(new Gold(5000));

            List<BoosterId> boostersSource = new List<BoosterId>
            {
                BoosterId.car_sport_fuel_T3,
                BoosterId.car_nitro_capacity_T3,
                BoosterId.car_preheat_T3,
                BoosterId.pers_shifting_T3,
                BoosterId.pers_reaction_T3
            };
            // Four of the five listed boosters are picked, one for each slot, through
            // ExtrudeRandom on boostersSource.
            int boostTypesCount = 4;
            BoosterId[] boosters = new BoosterId[boostTypesCount];
            // Every stack starts at 1, so no picked booster can be granted with zero. The next
            // loop adds the remaining 100 - 4 = 96 units one at a time to a random slot in 0..3,
            // because the int overload of Range excludes its upper bound. The total is always
            // exactly 100, for example 27 + 25 + 24 + 24.
            int[] stacks = new int[] {1, 1, 1, 1};
            for (int i = 0; i < boostTypesCount; i++)
                boosters[i] = boostersSource.ExtrudeRandom();
            for (int i = 0; i < (100 - boostTypesCount); i++)
                stacks[UnityEngine.Random.Range(0, boostTypesCount)] += 1;
            for (int i = 0; i < boostTypesCount; i++)
                rewards.Add(new DB.Progress.Rewards.Boosters(boosters[i], stacks[i]));

            // The variable car is reused for each of the three definitions. AddToOwning is called
            // on each instance before the next one replaces it.
            Car car = new Car(CarDefenition.ParceInstanceDefinitionFromResource("carsInstance/package/beginner.gt86",null, -1),
                Environment.current);
            Car.AddToOwning(car);
            car = new Car(CarDefenition.ParceInstanceDefinitionFromResource("carsInstance/package/driver.nsx",null, -1),
                Environment.current);
            Car.AddToOwning(car);
            car = new Car(CarDefenition.ParceInstanceDefinitionFromResource("carsInstance/package/profi.corvet",null, -1),
                Environment.current);
            Car.AddToOwning(car);
            // The account type is set before any card is shown. It does not depend on the reveal
            // or the chest being closed.
            PlayerState.SetAccauntType(AccauntType.gold);

            // The nesting fixes the order: the cards come first, then the epic chest is built with
            // a random integer in [0, int.MaxValue). base.ApplayPackage is reached only from the
            // chest's close callback, so if either callback never fires, the base step never runs.
            new CustomCards(rewards, "_gold").Open(OpenChestSource.action, ()
                =>
            {
                new Shop_Epic_T4(UnityEngine.Random.Range(0, int.MaxValue)).Open(OpenChestSource.action, ()
                    =>
                {
                    base.ApplayPackage();
                });
            });
        }
    }
}
