/*
 * One-time car purchases, each granting a dealer car. BuyAction builds the car from a resource
 * definition in the current environment, adds it to the player's owned cars, then runs the base
 * completion callback. The S2000 product and its two sale variants differ only in store id and
 * price value, and all grant the same car. If the model is already owned, BuyAction returns before
 * the base call, so the callback given to BuyRequest does not run.
 */
using DB.Cars;
using DB.Cars.Configuration;
using DB.Environments.City;
using System;
using DB.Factory;
using LanteTra.Factory;
// using DB.Progress.Player; (no such namespace in this version)
using DB.Progress;
// using DB.GUI.Player; (no such namespace in this version)
using DB.GUI;
using LanteTra;

namespace DB.IAP.Products.Cars
{
    public class Evo_9 : OneBuyProduct
    {
        public Evo_9() : base("car_e9", "Car.Evo9", 20)
        {
        }

        public override void BuyAction()
        {
            if (Car.IsOwned(ModelID.Honda_Evo9)) return;

            Car.AddToOwning(new Car(CarDefenition.ParceInstanceDefinitionFromResource("carsInstance/dealer/c.evo9",null,-1),LanteTra.Environment.current)
            {
                name = "Evo"
            });

            base.BuyAction();
        }
    }

    public class Honda_S2000 : OneBuyProduct
    {
        public Honda_S2000() : base("car_s2000", "Car.S2000", 10)
        {
        }

        public override void BuyAction()
        {
            // This ownership check uses the same model as the two sale variants below, so buying
            // any one of the three stops the others from granting a second car.
            if (Car.IsOwned(ModelID.Honda_S2000)) return;

            Car.AddToOwning(new Car(CarDefenition.ParceInstanceDefinitionFromResource("carsInstance/dealer/b.s2000", null, -1),LanteTra.Environment.current)
            {
                name = "S2K"
            });

            base.BuyAction();
        }
    }

    public class Honda_S2000_Sale75 : OneBuyProduct
    {
        public Honda_S2000_Sale75() : base("car_s2000_75", "Car.S2000_Sale75", 2)
        {
        }

        public override void BuyAction()
        {
            if (Car.IsOwned(ModelID.Honda_S2000)) return;

            Car.AddToOwning(new Car(CarDefenition.ParceInstanceDefinitionFromResource("carsInstance/dealer/b.s2000", null, -1), LanteTra.Environment.current)
            {
                name = "S2K"
            });

            base.BuyAction();
        }
    }

    public class Honda_S2000_Sale50 : OneBuyProduct
    {
        public Honda_S2000_Sale50() : base("car_s2000_50", "Car.S2000_Sale50", 5)
        {
        }

        public override void BuyAction()
        {
            if (Car.IsOwned(ModelID.Honda_S2000)) return;

            Car.AddToOwning(new Car(CarDefenition.ParceInstanceDefinitionFromResource("carsInstance/dealer/b.s2000", null, -1), LanteTra.Environment.current)
            {
                name = "S2K"
            });

            base.BuyAction();
        }
    }
}
