/*
 * Premium-shop package offer that grants 700 gold and a car built from the driver.nsx instance
 * definition. It then runs the base package handling and closes the shop after a 0.3 timer.
 */
using System;

using LanteTra;
using DB.GUI.PremiumShop.Offers;

namespace DB.PremiumShop.Actions.Car
{
	using Cars = DB.Cars;
	public class HondaNSX : StoreProductAction
	{
		public HondaNSX() : base(ShopActionID.cars_NSX, "Package.Driver")
		{
			_iconTexture = "cars_40";
            _paymentState = ActionState.waitTimer;
        }

		public override string tileBackAsset { get { return "car_40"; } }

		/// <summary>
		/// Evaluates to 129600 (60 × 60 × 36).
		/// </summary>
		public override int nominalExireTime { get { return 60 * 60 * 36; } }
		public override TileSize tileSize { get { return TileSize.full; } }

        protected override void ApplayPackage()
		{
            Progress.PlayerState.AddGold(700);

            // The car is created in the current environment before it is added to the owned cars.
            var carDefinition = Cars.CarDefenition.ParceInstanceDefinitionFromResource("carsInstance/package/driver.nsx");
            var car = new DB.Cars.Car(carDefinition, LanteTra.Environment.current);
            Cars.Car.AddToOwning(car);

            base.ApplayPackage();

            new Timer(0.3f, () => GUI.PremiumShop.Shop.CloseShop(), "HondaNSX.ApplayPackage");
        }
    }
}
