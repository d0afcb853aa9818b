/*
 * Positions an in-car camera every frame from the car's physics state. Speed changes between
 * frames become an acceleration, which goes into a rolling buffer; the buffer's sum, scaled down,
 * is fed through the car's cockpit curves to shift the camera's local z and y and to pitch it. The
 * constructor hooks the race's state event and publishes the instance through the static current
 * field.
 */
using LanteTra.UI;
using UnityEngine;
using DB.Cars;
using DB.Race;
using DB.Physic.Car;
using LanteTra.Common;
using LanteTra.Tools.Unity;

namespace DB.GUI.Cameras
{
	public class CarCockpit : CameraController
	{
        const int samplesCount = 20;
        [SerializeField]
		State state;
		CarPhysic carPhysic;

        float pastVelocity;
        float[] acceleration;
        int currentAccelSample;
        float accelDelay;

        CockpitCameraParams cameraParams;

        #region context access =====================================================================================
        public static CarCockpit current;
        #endregion

        public CarCockpit(DB.Race.Race race, CarPhysic carPhysic)
		{
			this.carPhysic = carPhysic;
			state = State.waitStart;

            Car car = carPhysic.car;
            cameraParams = car.cockpitCameraPosition;

            // The handler moves state to interpolate only when the race enters inProgress. Any
            // other transition leaves the state as it is.
            race.onStateChanged += (past, currentState, isRaceBreak) =>
			{
				if (currentState == RaceState.inProgress)
				{
					state = State.interpolate;
				}
			};

            // current always refers to the cockpit camera constructed most recently.
            current = this;

            acceleration = new float[samplesCount];
        }

        public override void Update()
        {
			base.Update();

           // accelerration

            Vector3 carPosition = carPhysic.position;
            // graphs

            float currentVelocity = carPhysic.velocity.magnitude;
            // This is the change in speed per second since the last frame. pastVelocity starts at
            // zero, so the first frame reports the car's whole speed as acceleration.
            float vAccel = (currentVelocity - pastVelocity) / Time.deltaTime;
            pastVelocity = currentVelocity;
            // insert accel
            acceleration[currentAccelSample] = vAccel;
            // A slot advances only after more than 0.03 s has built up, and the timer then resets
            // to zero. At 60 fps (about 0.0167 s per frame) each slot is written on two frames and
            // the later value stays, so the 20 slots cover roughly 0.67 s.
            accelDelay += Time.deltaTime;
            if (accelDelay > 0.03f)
            {
                accelDelay = 0;
                currentAccelSample++;
                if (currentAccelSample >= samplesCount)
                {
                    currentAccelSample = 0;
                }
            }
            vAccel = 0;
            for (int i = 0; i < samplesCount; i++)
            {
                vAccel += acceleration[i];
            }

            //normalize
            vAccel /= 196.4f;





            Vector3 camOffset = cameraParams.position;
            camOffset.z += cameraParams.xOffsetByAccel.Evaluate(vAccel);
            camOffset.y += cameraParams.yOffsetByAccel.Evaluate(vAccel);

            Quaternion pitchOffset = Quaternion.AngleAxis(cameraParams.pitchByAccel.Evaluate(vAccel), Vector3.right);

            // TransformPoint turns the curve-adjusted offset from the car parts' local space into
            // world space, so the camera follows both the car's position and its heading. The
            // pitch is applied about the car's local right axis after the car's rotation.
            camera.position = carPhysic.car.partsHolderTransform.TransformPoint(camOffset);
            camera.rotation = carPhysic.rotation * pitchOffset;


        }



        enum State
		{
			waitStart,
			interpolate,
			fallow
		}
	}
}
