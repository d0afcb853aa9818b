/*
 * Starter and pack products. Beginner takes its behaviour from Package_Beginner. The others are
 * plain consumables that supply only a store id, unified name and price value, and keep the base
 * BuyAction, which just runs the completion callback.
 */
using DB.Utils;
using DB.Cars;
using UnityEngine;
using DB.Online;
// using DB.GUI.Mail.Registry.Package.Assets; (no such namespace in this version)
using DB.Progress;

namespace DB.IAP.Products.Packs
{
	public class Beginner : Package_Beginner
	{
		public Beginner() : base("packege_beginer","Package.Beginner",3)
		{

		}
			
	}

	public class Driver : ConsumableProduct
	{
		public Driver() : base("packege_driver","Package.Driver",11)
		{

		}

	}

	public class Profi : ConsumableProduct
	{
		public Profi() : base("packege_profi","Package.Profi",11)
		{

		}

	}

	public class Chest_1_0 : ConsumableProduct
	{
		public Chest_1_0() : base("package_chest_1_0", "Package.Chest.1", 3.5f)
		{

		}

	}

    public class Boosters_1 : ConsumableProduct
    {
        public Boosters_1() : base("pack.booster", "Package.Boosters", 2f)
        {

        }

    }
}
