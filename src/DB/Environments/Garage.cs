using DB.Cars;
using DB.Physic;
using DB.Physic.Car;
using LanteTra;
using UnityEngine;

namespace DB.Environments
{
    /// <summary>
    /// Base of the garage environments: the garage effect camera orbiting the selected car and the
    /// garage scene. The deriving garage sets gui and garageGUI to its controller.
    /// </summary>
    public class Garage : LanteTra.Environment
    {
        /// <summary>
        /// The garage built last.
        /// </summary>
        public static Garage current;

        protected readonly DB.GUI.Cameras.Garage garageCamera;
        public LanteTra.UI.GUI garageGUI;
        /// <summary>
        /// The garage's own physics world: the owned cars' bodies and suspensions live in it, so
        /// the garage tools can settle a car (thumbnails) and read its wheel points.
        /// </summary>
        protected readonly World world;

        public Garage()
        {
            current = this;
            world = new World();
            camera3d = new DB.GUI.Cameras.GarageEffectCamera();
            garageCamera = new DB.GUI.Cameras.Garage(this);
            cameraController = garageCamera;

            // The garage location is loaded before the garage is built (OwnerGarage.LoadGarage).
            if (BundleManager.BundleExists("playerGarage"))
                BundleManager.GetBundle("playerGarage", SetScene);
            DB.Events.Manager.onCarAdded += CarAdded;
        }

        /// <summary>
        /// A car that joins the player's cars while the garage is up (a chest's or a quest's car)
        /// gets its body at once: the cars menu settles it for its thumbnail.
        /// </summary>
        void CarAdded(DB.Events.Cars_AddToOwn evnt)
        {
            ConnectPhysic(evnt.car);
        }

        /// <summary>
        /// Shows the selected car at the garage's place each time the garage comes back.
        /// </summary>
        public override void Activation()
        {
            current = this;
            base.Activation();
            if (Car.playerCars != null)
                foreach (Car owned in Car.playerCars)
                    ConnectPhysic(owned);
            Car car = Car.selected;
            if (car != null)
            {
                ConnectPhysic(car);
                if (!car.modelInited)
                    car.InitModel();
                car.SetPosition(Vector3.zero);
                car.Show();
            }
            // The garage location is there from the constructor on: each coming of the garage
            // tells the listeners (training quests) that its scene is ready.
            if (sceneGO != null)
                SceneReady();
        }

        /// <summary>
        /// Gives a car without a body one in the garage's world (a car bought or picked since the
        /// last coming of the garage, or one just loaded from the save), settled on its wheels.
        /// </summary>
        protected void ConnectPhysic(Car car)
        {
            if (car.physic == null)
                new CarPhysic(car, world).Prewarm(150);
        }

        public override void Update()
        {
            base.Update();
            world.Update(Time.deltaTime);
        }

        public override void Remove()
        {
            base.Remove();
            DB.Events.Manager.onCarAdded -= CarAdded;
            if (current == this)
                current = null;
        }
    }
}
