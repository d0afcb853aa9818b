using DB.Cars;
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

        public Garage()
        {
            current = this;
            camera3d = new DB.GUI.Cameras.GarageEffectCamera();
            garageCamera = new DB.GUI.Cameras.Garage(this);
            cameraController = garageCamera;

            // The garage location is loaded before the garage is built (OwnerGarage.LoadGarage).
            if (BundleManager.BundleExists("playerGarage"))
                BundleManager.GetBundle("playerGarage", SetScene);
        }

        /// <summary>
        /// Shows the selected car at the garage's place each time the garage comes back.
        /// </summary>
        public override void Activation()
        {
            current = this;
            base.Activation();
            Car car = Car.selected;
            if (car != null)
            {
                if (!car.modelInited)
                    car.InitModel();
                car.SetPosition(Vector3.zero);
                car.Show();
            }
        }

        public override void Update()
        {
            base.Update();
        }

        public override void Remove()
        {
            base.Remove();
            if (current == this)
                current = null;
        }
    }
}
