/*
 * Drives the car showroom screen on top of a showroom environment. The constructor builds a top
 * bar, a preloader, a car switcher and a right-hand menu. Picking a car in the switcher calls back
 * into CarSelected, which places the car in the environment and passes it to the menu.
 * ShowClassSwitcher and ShowCarList swap between a class picker, created on demand, and the
 * filtered car list, which removes that picker.
 */
using System.Collections.Generic;
using LanteTra.UI;
using LanteTra.UI.Animations;
using LanteTra.UI.Buttons;
using DB.Cars;
using UnityEngine;

using DB.GUI.Autosalon;
using DB.GUI.TopBar;
using Color = UnityEngine.Color;
using Application = LanteTra.Application;

namespace DB.GUI.Controllers
{
    public class Autosalon : LanteTra.UI.GUI
    {
        DB.Environments.Autosalon salonEnvironment;
        public Autosalon(DB.Environments.Autosalon environment) : base(environment)
        {
            // false keeps the shop enabled in the top bar's right segment.
            topBar = new TopBar.TopBar(environment, false);
            this.salonEnvironment = environment;
            preloader = new ShowroomPreloader();

            carSwitcher = new CarSwitcher(CarSelected);

            rightMenu = new RightMenu(environment);
        }

        /// <summary>
        /// Called by CarSwitcher; the object returned by SetCar goes to the menu together with the
        /// data it was built from.
        /// </summary>
        private void CarSelected(DealerInstanceData carData)
        {
            var car = salonEnvironment.SetCar(carData);
            rightMenu.SetData(car, carData);
        }

        public void ShowroomReady()
        {
        }

        private TopBar.TopBar topBar;
        private RightMenu rightMenu;

        private ClassSwitcher classSwitcher;
        private CarSwitcher carSwitcher;
        public ShowroomPreloader preloader;

        public void ShowClassSwitcher()
        {
            if (classSwitcher == null)
                classSwitcher = new ClassSwitcher(salonEnvironment);

            carSwitcher.Hide();

            rightMenu.Hide();
        }

        /// <summary>
        /// After the switcher is shown, its cars are replaced by the environment's list for the
        /// given class.
        /// </summary>
        public void ShowCarList(CarClass filter)
        {
            if (classSwitcher != null)
            {
                classSwitcher.Remove();
                classSwitcher = null;
            }

            rightMenu.Show();

            carSwitcher.Show();
            carSwitcher.SetCars(salonEnvironment.GetCarList(filter));
        }

        public override void Remove()
        {
            base.Remove();
        }
    }
}
