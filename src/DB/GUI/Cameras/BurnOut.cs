/*
 * Points a camera at one wheel of a car held in place, from a low spot beside it, and shakes the
 * view with short random jolts while the tyre heating reports it is optimal. The constructor
 * resets the gearbox, zeroes the car's velocity and picks which suspension to watch from the drive
 * type. Each Update then derives the look point from that suspension's current geometry and places
 * the camera relative to the car. It adds the current jolt offset and, while cametaFixed is set,
 * reuses the last position stored while it was clear.
 */
using DB.Physic.Car;
using LanteTra;
// using LanteTra.Particles; (no such namespace in this version)
using LanteTra.Tools.Unity;
using UnityEngine;

namespace DB.GUI.Cameras
{
    public class BurnOut : LanteTra.UI.CameraController
    {
        private CarPhysic carPhysic;
        private TireHeating heating;

        public bool cametaFixed;
        Vector3 lastCamPos;

        Suspension suspension;
        Cars.DriveType driveType;


        public BurnOut(CarPhysic carPhysic, TireHeating heating)
        {
            this.carPhysic = carPhysic;
            this.heating = heating;

            this.carPhysic.gearBox.Reset();
            this.carPhysic.velocity = Vector3.zero;

            driveType = carPhysic.drive.driveType;

            // Back and full drive both watch suspension 0 and front drive watches suspension 2;
            // Update reads suspension every frame, so only these three drive types give it a
            // value.
            switch (driveType)
            {
                case Cars.DriveType.back: suspension = carPhysic.suspensionPhysic[0]; break;
                case Cars.DriveType.full: suspension = carPhysic.suspensionPhysic[0]; break;
                case Cars.DriveType.front: suspension = carPhysic.suspensionPhysic[2];break;
            }
        }

        /// <summary>
        /// Shape of a single jolt over its normalised duration; Update multiplies the current
        /// vibrationOffset by this curve's value at the jolt's progress.
        /// </summary>
        static AnimationCurve vibrationProgressCurve 
            = Common.CurveDeserealize("0:0:0.2747518:0.2747518;0.2016253:1.007156:0.1174323:0.1174323;1:-0.001763582:-0.8578964:-0.8578964");
        float delay;
        float vibrationLength;
        Vector3 vibrationOffset;
        Quaternion lastRotation;
        public override void Update()
        {
            base.Update();

            Vector3 lookPoint = suspension.basePoint;
            // Starting from the suspension base point in car space, this drops by the current
            // strut length less the wheel disk radius and tyre height, then 0.2 further, before
            // PointToWorld converts the point to world space.
            lookPoint.y -= (suspension.suspMiminalHeihgt + suspension.suspCurrentStroke) - suspension.whlDiskRadius - suspension.whlTireHeight + 0.2f;
            lookPoint = carPhysic.PointToWorld(lookPoint);

            // The camera height is a fixed world Y of 0.42 rather than relative to the car, and it
            // is moved 2.7 along world X.
            Vector3 camPos = carPhysic.position;
            camPos.y = 0.42f;
            camPos.x += 2.7f;

            switch (driveType)
            {
                case Cars.DriveType.back:
                case Cars.DriveType.full: 
                    // Back and full drive sit 1 unit below the watched wheel's Z and front drive 1
                    // unit above it.
                    camPos.z += suspension.basePoint.z - 1f;
                    break;
                case Cars.DriveType.front: 
                    camPos.z += suspension.basePoint.z + 1f;
                    break;
            }

            delay += Time.deltaTime;

            //vibrating
            if (heating.isOptimal && delay >= vibrationLength)
            {
                // A new jolt starts only once the previous one has run its full length, lasting a
                // random 0.07 to 0.15 s.
                vibrationLength = Random.Range(0.07f, 0.15f);
                delay = 0f;

                // Half of the jolts carry no offset, which makes the rhythm irregular.
                if (Random.value >= 0.5f)
                {
                    //коекфициет отноше амплитуды виброоффсета к обьщей длине виброиции              
                    Vector2 off = Random.insideUnitCircle.normalized * (vibrationLength*0.1f);
                
                    // The axes come from last frame's camera rotation, so the jolt stays in the
                    // screen plane.
                    Vector3 r = lastRotation*Vector3.right;
                    Vector3 u = lastRotation*Vector3.up;

                    vibrationOffset = r*off.x + u*off.y;
                }
                else
                    vibrationOffset = Vector3.zero;
            }

            // Before the first jolt vibrationLength is 0, so delay/0 gives positive infinity,
            // which the clamp turns into 1.
            float progress = delay/vibrationLength;
            if (progress > 1f)
                progress = 1f;
            var offset = vibrationOffset*vibrationProgressCurve.Evaluate(progress);
            camPos += offset;
            // The look point moves 1.2 times as far as the camera, so the view direction also
            // tilts slightly with each jolt.
            lookPoint += offset*1.2f;

            // Fixing the camera freezes only its position; the rotation below still follows the
            // moving look point.
            if (!cametaFixed)
                lastCamPos = camPos;
            else
                camPos = lastCamPos;

            camera.position = camPos;
            // The rotation is stored so the next jolt can be laid out along this frame's right and
            // up axes.
            camera.rotation = lastRotation = Quaternion.LookRotation(lookPoint-camPos);
            
        }
    }
}
