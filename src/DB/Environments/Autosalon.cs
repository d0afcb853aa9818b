using System.Collections.Generic;
using DB.Cars;
using DB.Progress;
using LanteTra;
using LanteTra.Common;
using LanteTra.UI;
using UnityEngine;

namespace DB.Environments
{
    /// <summary>
    /// The car dealer: the cars on sale (Resources "autosalon/cars": a "cars" list of {"model",
    /// "class", "rating", "car" (instance definition path) and one price, "silver", "gold" or
    /// "store"}), shown one at a time in the showroom. The buy window takes the price from the
    /// player's silver or gold, then the car joins the player's cars under the name given; store
    /// cars are bought through the store only. Back returns to the garage.
    /// </summary>
    public class Autosalon : LanteTra.Environment
    {
        readonly DB.GUI.Controllers.Autosalon salonGUI;
        readonly List<DealerInstanceData> dealerCars = new List<DealerInstanceData>();
        readonly Dictionary<DealerInstanceData, string> carPaths = new Dictionary<DealerInstanceData, string>();
        DealerInstanceData currentData;
        Car currentCar;

        public Autosalon()
        {
            Atlas.LockTemporary("texture/gui/atlas/autosalon/", "autosalon");
            // The car slots' pictures (CarSlot: slot.icon.[model]).
            BundleManager.LoadBundle("textures/gui/bmp_autosalon", "bmp_autosalon");
            LoadDealerCars();
            cameraController = new DB.GUI.Cameras.ShowRoom();
            gui = salonGUI = new DB.GUI.Controllers.Autosalon(this);
            PushEscapeAction(() =>
            {
                LanteTra.Environment.PopEnvironment();
                return true;
            });
        }

        void LoadDealerCars()
        {
            TextAsset asset = UnityEngine.Resources.Load<TextAsset>("autosalon/cars");
            if (asset == null)
                return;
            Dictionary<string, object> root = LanteTra.DataProcess.Json.Parse(asset.text) as Dictionary<string, object>;
            if (root == null)
                return;
            List<object> list = root.GetArray("cars", 0);
            // The running dealer sale actions (as BottomBarLegacy_ finds them): those that name a model give its sale.
            var sales = DB.PremiumShop.Actions.ShopAction.GetActionsByType<DB.PremiumShop.Actions.Sales.Autodealer.IAutodealerSale>();
            for (int i = 0; i < list.Count; i++)
            {
                Dictionary<string, object> json = list.GetJSON(i, "{}");
                CarPrice price;
                if (json.ContainsKey("gold"))
                    price = CarPrice.Gold(json.GetInt("gold", 0));
                else if (json.ContainsKey("store"))
                    price = CarPrice.Store(json.GetString("store", null));
                else
                    price = CarPrice.Silver(json.GetInt("silver", 0));
                DealerInstanceData data = new DealerInstanceData(json.GetInt("model", 0), (CarClass)json.GetInt("class", 0), json.GetInt("rating", 0), price);
                foreach (var sale in sales)
                {
                    var carSale = sale.CheckCarModel(data.model);
                    if (carSale != PriceSale.none)
                    {
                        price.currentSale = carSale;
                        price.currentAction = sale as DB.PremiumShop.Actions.ShopAction;
                    }
                }
                dealerCars.Add(data);
                carPaths[data] = json.GetString("car", null);
            }
        }

        public override void Activation()
        {
            base.Activation();
            // The showroom has no scene to load: it is ready once active, and the loading cover
            // goes (once; a return from another screen finds it gone).
            if (salonGUI.preloader != null)
            {
                salonGUI.preloader.Remove();
                salonGUI.preloader = null;
                salonGUI.ShowroomReady();
            }
            if (currentData == null)
                salonGUI.ShowClassSwitcher();
        }

        public List<DealerInstanceData> GetCarList(CarClass filter)
        {
            return dealerCars.FindAll(d => d.carClass == filter);
        }

        public bool HaveSalesForClass(CarClass carClass)
        {
            return dealerCars.Exists(d => d.carClass == carClass && d.carPrice.currentSale != PriceSale.none);
        }

        public void ShowCarList(CarClass filter)
        {
            salonGUI.ShowCarList(filter);
        }

        /// <summary>
        /// Shows the dealer car in the showroom in place of the one shown before.
        /// </summary>
        public Car SetCar(DealerInstanceData data)
        {
            if (currentCar != null)
                currentCar.Remove();
            currentData = data;
            currentCar = new Car(CarDefenition.ParceInstanceDefinitionFromResource(carPaths[data], null, -1), this);
            currentCar.SetPosition(Vector3.zero);
            currentCar.InitModel(true, false, Car.LoadingType.oneMoment);
            currentCar.Show();
            return currentCar;
        }

        /// <summary>
        /// Buys the car shown, once its buy window has taken its silver or gold price
        /// (BuyWindow.BuyAction passes the name only after payment): the car joins the player's
        /// cars named carName, selected, and the garage comes back with it. A store car is
        /// bought through the store only; an owned model is not bought twice.
        /// </summary>
        public void BuyCar(string carName)
        {
            if (currentCar == null || currentData == null || Car.IsOwned(currentData.model))
                return;
            if (currentData.carPrice.type != PriceType.silver && currentData.carPrice.type != PriceType.gold)
                return;
            if (!string.IsNullOrEmpty(carName))
                currentCar.name = carName;
            Car.AddToOwning(currentCar);
            LanteTra.Environment.PopEnvironment();
        }

        public override void Remove()
        {
            base.Remove();
            if (currentCar != null)
            {
                currentCar.Remove();
                currentCar = null;
            }
            Atlas.UnlockTemporary("autosalon");
            BundleManager.UnloadBundle("bmp_autosalon");
        }
    }
}
