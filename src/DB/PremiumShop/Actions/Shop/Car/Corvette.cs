/*
 * Sells a car package: applying it adds 700 gold and puts into the owned cars a car built from the
 * profi.corvet resource definition. It commits the purchase through the base class, then closes
 * the shop after a 0.3 timer. The preview builds the same car for a drag test drive and removes it
 * when the drive ends. The offer's nominal lifetime is one and a half days.
 */
using DB.GUI.QueueMessage;
using LanteTra;
using DB.GUI.PremiumShop.Offers;
using DB.Language;
using DB.Progress;

namespace DB.PremiumShop.Actions.Shop.Car {
    using Cars = DB.Cars;
    public class Corvette : StoreProductAction {
        public Corvette () : base (
            ShopActionID.cars_NSX, "Package.Profi",
            ShopActionCollection.premium_shop, true, BoughtType.removeAfterBuy, Sale.fullPrice ) {
            _iconTexture = "cars_20";
            // Starts in waitTimer rather than avalable, so BuyRequest ignores requests until
            // something else changes the state.
            _paymentState = ActionState.waitTimer;
        }
        public override string tileBackAsset {
            get { return "car_20"; }
        }
        
        public override int nominalExireTime {
            get {
                // One day plus twelve hours, that is 36 hours in the timer's units.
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
            var car = new Cars.Car(Cars.CarDefenition.ParceInstanceDefinitionFromResource("carsInstance/package/profi.corvet"), Environment.current);
            Cars.Car.AddToOwning(car);
            // Gold and car are committed and saved before the delayed shop close runs.
            base.ApplayPackage();
            new Timer(0.3f, () => GUI.PremiumShop.Shop.CloseShop(), "Corvette.ApplayPackage");
        }

        #region preview
        
        public override bool hasPreview {
            get {
                return true;
            }
        }

        public override void PreviewAction () {
            // A fresh car used only for the test drive; the end callback removes it so it does not
            // outlive the drive.
            var car = new Cars.Car(Cars.CarDefenition.ParceInstanceDefinitionFromResource("carsInstance/package/profi.corvet"), Environment.current);
            Environments.Races.Drag.StartTestdrive(car, () => car.Remove());
        }
        
        #endregion
    }
}
