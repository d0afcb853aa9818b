using System;
using DB.Cars;
using DB.Physic;
using DB.Physic.Car;
using LanteTra;
using UnityEngine;

namespace DB.Environments
{
    /// <summary>
    /// The new player's choice of a first car among four (Cobalt, 240 SX, M3 E30, Celica), shown
    /// side by side; the camera moves to the focused one. The GUI loads its dialogs and then calls
    /// ResourcesLoaded; the intro dialog starts at once unless a script blocked the standard action
    /// (it then calls StartDialog itself). The chosen car is added to the player's cars and the
    /// garage opens.
    /// </summary>
    public class FirstCarSelect : LanteTra.Environment
    {
        static readonly string[] carPaths =
        {
            "carsInstance/dealer/a.cobalt",
            "carsInstance/dealer/a.nissan240",
            "carsInstance/dealer/a.bmw",
            "carsInstance/dealer/a.toyota"
        };
        const float carSpacing = 4f;

        readonly bool beginCareer;
        readonly DB.GUI.Controllers.FirstCarSelectGUI selectGUI;
        readonly DB.GUI.Cameras.Garage carCamera;
        readonly World world;
        Car[] cars;
        int focused;
        bool standartActionBlocked;
        bool resourcesLoaded;

        /// <summary>
        /// Raised once the cars and the dialogs are ready.
        /// </summary>
        public event Action onResourceLoaded;

        /// <param name="beginCareer">True at the start of the game (the garage is built after the
        /// choice); false when it is inserted over an existing garage, which the choice returns to.</param>
        public FirstCarSelect(bool beginCareer)
        {
            this.beginCareer = beginCareer;
            world = new World();
            carCamera = new DB.GUI.Cameras.Garage(this);
            cameraController = carCamera;
            gui = selectGUI = new DB.GUI.Controllers.FirstCarSelectGUI(this);
        }

        public override void Activation()
        {
            base.Activation();
            if (cars != null)
                return;

            cars = new Car[carPaths.Length];
            for (int i = 0; i < carPaths.Length; i++)
            {
                Car car = new Car(CarDefenition.ParceInstanceDefinitionFromResource(carPaths[i], null, -1), this);
                new CarPhysic(car, world);
                car.InitModel(false, false, Car.LoadingType.oneMoment);
                car.physic.position = new Vector3(i * carSpacing, 0.7f, 0);
                cars[i] = car;
            }
            FocusToCar(0);
            selectGUI.Prepare();
        }

        /// <summary>
        /// Keeps the intro dialog from starting by itself; the caller starts it with StartDialog.
        /// </summary>
        public void BlockStandartAction()
        {
            standartActionBlocked = true;
        }

        /// <summary>
        /// Called by the GUI once its dialogs are loaded.
        /// </summary>
        public void ResourcesLoaded()
        {
            resourcesLoaded = true;
            if (onResourceLoaded != null)
                onResourceLoaded();
            if (!standartActionBlocked)
                StartDialog();
        }

        public void StartDialog()
        {
            if (!resourcesLoaded)
                return;
            selectGUI.ShowDialog();
        }

        /// <summary>
        /// Points the camera at the focused car, the one the choice takes.
        /// </summary>
        public void ShowHelp()
        {
            FocusToCar(focused);
        }

        public void FocusToCar(int index)
        {
            focused = Mathf.Clamp(index, 0, carPaths.Length - 1);
            carCamera.basePosition = new Vector3(focused * carSpacing, 0.6f, 0);
            carCamera.Update();
        }

        /// <summary>
        /// Gives the focused car to the player and goes to the garage.
        /// </summary>
        public void SelectCar()
        {
            Car.AddToOwning(cars[focused]);
            if (beginCareer)
                OwnerGarage.LoadGarage(null);
            else
                LanteTra.Environment.PopEnvironment();
        }

        public override void Update()
        {
            world.Update(Time.deltaTime);
            base.Update();
        }
    }
}
