using DB.Physic.Car;
using LanteTra.UI;
using UnityEngine;

namespace DB.GUI.Cameras
{
    /// <summary>
    /// The camera after the finish line: it stays where the car crossed the line, beside the
    /// track, and turns to keep the car in view while it brakes and slides away.
    /// </summary>
    public class CarFinish : CameraController
    {
        static readonly Vector3 sideOffset = new Vector3(-6f, 1.6f, 12f);

        readonly CarPhysic carPhysic;
        readonly Vector3 cameraPosition;

        public CarFinish(CarPhysic carPhysic)
        {
            this.carPhysic = carPhysic;
            cameraPosition = carPhysic.position + sideOffset;
        }

        public override void Update()
        {
            base.Update();
            Vector3 target = carPhysic.position + Vector3.up * 0.5f;
            camera.position = cameraPosition;
            Vector3 look = target - cameraPosition;
            if (look.sqrMagnitude > 1e-6f)
                camera.rotation = Quaternion.LookRotation(look);
        }
    }
}
