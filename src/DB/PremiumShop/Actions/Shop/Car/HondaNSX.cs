/*
 * Sells a car package: applying it adds 700 gold and puts into the owned cars a car parsed from
 * the driver.nsx resource definition. It commits through the base class, then closes the shop
 * after 0.3 on a timer. The preview builds its own copy of the car for a drag test drive and
 * removes it when the drive finishes. The offer's nominal lifetime is 36 hours.
 */
using DB.GUI.QueueMessage;
using LanteTra;
using DB.GUI.PremiumShop.Offers;
using DB.Language;
using DB.Progress;

namespace DB.PremiumShop.Actions.Shop.Car {
    using Cars = DB.Cars;
    public class HondaNSX : StoreProductAction {
        public HondaNSX () : base (
            ShopActionID.cars_NSX, "Package.Driver",
            ShopActionCollection.premium_shop, true, BoughtType.removeAfterBuy, Sale.fullPrice ) {
            _iconTexture = "cars_40";
            // waitTimer instead of avalable, so BuyRequest returns without buying until the state
            // is moved to avalable.
            _paymentState = ActionState.waitTimer;
        }
        public override string tileBackAsset {
            get { return "car_40"; }
        }
        
        public override int nominalExireTime {
            get {
                // One day plus twelve hours.
                return LanteTra.Services.timer._1day * 1 + LanteTra.Services.timer._1hour * 12;
            }
        }
        
        public override TileSize tileSize {
            get {
                return TileSize.full;
            }
        }
        
        protected override void ApplayPackage () {
            PlayerState.AddGold(700);
            var car = new Cars.Car(Cars.CarDefenition.ParceInstanceDefinitionFromResource("carsInstance/package/driver.nsx"), Environment.current);
            Cars.Car.AddToOwning(car);
            // Ends the transaction and saves after the gold and car are granted; the shop close is
            // only scheduled afterwards.
            base.ApplayPackage();
            new Timer(0.3f, () => GUI.PremiumShop.Shop.CloseShop(), "HondaNSX.ApplayPackage");
        }

        #region preview
        
        public override bool hasPreview {
            get {
                return true;
            }
        }

        public override void PreviewAction () {
            // Separate instance for previewing; removed by the drive's end callback.
            var car = new Cars.Car(Cars.CarDefenition.ParceInstanceDefinitionFromResource("carsInstance/package/driver.nsx"), Environment.current);
            Environments.Races.Drag.StartTestdrive(car, () => car.Remove());
        }
        
        #endregion
    }
}
