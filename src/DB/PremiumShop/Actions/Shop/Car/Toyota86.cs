/*
 * Sells a beginner car package: applying it adds 200 gold and puts into the owned cars a car
 * parsed from the beginner.gt86 resource definition. It commits through the base class and then
 * closes the shop after a 0.3 timer. The preview drives a temporary copy of the same car in a drag
 * test drive and removes it when the drive ends. The offer's nominal lifetime is one day and
 * twelve hours.
 */
using DB.GUI.QueueMessage;
using LanteTra;
using DB.GUI.PremiumShop.Offers;
using DB.Language;
using DB.Progress;

namespace DB.PremiumShop.Actions.Shop.Car {
    using Cars = DB.Cars;
    public class Toyota86 : StoreProductAction {
        public Toyota86 () : base (
            ShopActionID.cars_gt86, "Package.Beginner",
            ShopActionCollection.premium_shop, true, BoughtType.removeAfterBuy, Sale.fullPrice
        ) {
            _iconTexture = "cars_4";
            // Not avalable at first, so BuyRequest does nothing until the state is changed to
            // avalable.
            _paymentState = ActionState.waitTimer;
        }
        public override string tileBackAsset {
            get { return "car_4"; }
        }
        
        public override int nominalExireTime {
            get {
                // 36 hours: one day plus twelve hours.
                return LanteTra.Services.timer._1day * 1 + LanteTra.Services.timer._1hour * 12;
            }
        }
        
        public override TileSize tileSize {
            get {
                return TileSize.full;
            }
        }

        #region preview
        
        public override bool hasPreview {
            get {
                return true;
            }
        }

        public override void PreviewAction () {
            // Built only for the test drive, and removed by the callback when the drive ends.
            var car = new Cars.Car(Cars.CarDefenition.ParceInstanceDefinitionFromResource("carsInstance/package/beginner.gt86"), Environment.current);
            Environments.Races.Drag.StartTestdrive(car, () => car.Remove());
        }
        
        #endregion

        
        protected override void ApplayPackage () {
            PlayerState.AddGold(200);
            var car = new Cars.Car(Cars.CarDefenition.ParceInstanceDefinitionFromResource("carsInstance/package/beginner.gt86"), Environment.current);
            Cars.Car.AddToOwning(car);
            // Commits the 200 gold and the car inside the open transaction before the shop close
            // is scheduled.
            base.ApplayPackage();
            new Timer(0.3f, () => GUI.PremiumShop.Shop.CloseShop(), "Toyota86.ApplayPackage");
        }
    }
}
