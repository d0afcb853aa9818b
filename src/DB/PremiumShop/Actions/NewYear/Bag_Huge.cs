/*
 * Applying this large bundle grants two 5000-gold rewards, four random boosters whose stacks total
 * 100, the beginner.gt86, driver.nsx and profi.corvet cars, and the gold account type. The gold
 * and boosters are shown in a CustomCards reveal. A Shop_Epic_T4 chest opens when the reveal
 * closes, and the base ApplayPackage runs only after that chest closes. PreviewAction gives a
 * temporary test drive of profi.corvet, and that car is removed when the drive ends.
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
    public class Bag_Huge : StoreProductAction
    {

    	public Bag_Huge() : base(ShopActionID.newYear_Bag_Huge, "Package.NY.Bag.Huge", ShopActionCollection.newYear_2019, false, 
            BoughtType.blockAfterBuy, Sale.sale_65)
    	{
    	}

	    public override string tileBackAsset
	    {
		    get { return "NY_Bag_Huge"; }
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
	    /// The test-drive car is built from the same resource as the third granted car. The lambda
	    /// passed to StartTestdrive calls car.Remove() so the preview instance is discarded.
	    /// </summary>
	    public override void PreviewAction()
	    {
		    Car car = new Car(CarDefenition.ParceInstanceDefinitionFromResource("carsInstance/package/profi.corvet", null, -1),
                Environment.current);
            Drag.StartTestdrive(car, () => { car.Remove(); });
	    }
        
	    protected override void ApplayPackage()
        {         
	        // Holds only the card rewards. Cars and the account type bypass the reveal and are
	        // applied directly further down.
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
            // Four of the five pool entries are picked through ExtrudeRandom, one for each slot.
            int boostTypesCount = 4;
            BoosterId[] boosters = new BoosterId[boostTypesCount];
            // Each stack begins at 1, then 100 - 4 = 96 units are added one at a time to a random
            // slot in 0..3, since the upper bound of Range is exclusive. The four stacks always
            // total 100, for example 26 + 23 + 25 + 26.
            int[] stacks = new int[] {1, 1, 1, 1};
            for (int i = 0; i < boostTypesCount; i++)
                boosters[i] = boostersSource.ExtrudeRandom();
            for (int i = 0; i < (100 - boostTypesCount); i++)
                stacks[UnityEngine.Random.Range(0, boostTypesCount)] += 1;
            for (int i = 0; i < boostTypesCount; i++)
                rewards.Add(new DB.Progress.Rewards.Boosters(boosters[i], stacks[i]));
            
			// The same car variable is reused for all three definitions. Each instance is passed
			// to AddToOwning before it is replaced, so all three are owned before any card is
			// shown.
			Car car = new Car(CarDefenition.ParceInstanceDefinitionFromResource("carsInstance/package/beginner.gt86",null, -1),
                Environment.current);
            Car.AddToOwning(car);
            car = new Car(CarDefenition.ParceInstanceDefinitionFromResource("carsInstance/package/driver.nsx",null, -1),
                Environment.current);
            Car.AddToOwning(car);
            car = new Car(CarDefenition.ParceInstanceDefinitionFromResource("carsInstance/package/profi.corvet",null, -1),
                Environment.current);
            Car.AddToOwning(car);
            // The account type changes here, independent of whether the reveal or the chest is
            // ever closed.
            PlayerState.SetAccauntType(AccauntType.gold);

            // Order: cards first, then the epic chest seeded with a value in [0, int.MaxValue),
            // and base.ApplayPackage only from that chest's close callback.
            new CustomCards(rewards, "_gold").Open(OpenChestSource.action, ()
                =>
            {
                new Shop_Epic_T4(UnityEngine.Random.Range(0, int.MaxValue)).Open(OpenChestSource.action, ()
                    => { base.ApplayPackage(); });
            });
        }
    }
}
