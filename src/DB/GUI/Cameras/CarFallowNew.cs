/*
 * Drives a chase camera through three phases: a fixed pose before the start, a timed blend once
 * the race is in progress, then free following. Each Update turns speed changes into a smoothed
 * acceleration and maps speed and acceleration through shared curves to an offset, a pitch and a
 * field of view. It then adds a random vibration pulse and picks the pose for the current state.
 * The curves and the starting pose are static and built once; only the race event handler moves
 * the state out of waitStart.
 */
using DB.Cars;
using DB.Physic.Car;
using DB.Race;
using LanteTra.Common;
using LanteTra.Tools.Unity;
using LanteTra.UI;
using System;
using UnityEngine;

namespace DB.GUI.Cameras
{
    public class CarFallowNew : CameraController
    {
        const int samplesCount = 25;
        [SerializeField]
        State state;
        CarPhysic carPhysic;

        #region animation curves =====================================================================================
        static AnimationCurve offset_Y_byVelocity;
        static AnimationCurve offset_Z_byVelocity;

        static AnimationCurve offset_Z_byAcceleration;

        static AnimationCurve rotation_X_byVelocity;
        static AnimationCurve rotation_X_byAcceleration;


        static AnimationCurve interpolationProgress;
        static AnimationCurve vibroByVelocity;
        static AnimationCurve vibroLengthByVelocity;
        static AnimationCurve vibrationProgressCurve;
        static AnimationCurve vibrationProgressCurve2;
        static AnimationCurve fov_Velocity;


        /// <summary>
        /// The pre-start offset is stored as a direction plus a length, so the blend can
        /// interpolate the direction and the distance separately.
        /// </summary>
        static Quaternion startingOrbit;
        static Quaternion startingRotation;
        static float startingDistance;

        #endregion

        #region context access =====================================================================================
        public static CarFallowNew current;
        #endregion

        private float[] acceleration;
        private float vibrationDeley;
        private float vibrationLength;

        int currentAccelSample;
        float accelDelay;


        float progress;
        float pastVelocity;

        AnimationCurve currentCurve;
        AnimationCurve currentCurve2;
        Vector3 vibrationOffset;

        public CarFallowNew(DB.Race.Race race, CarPhysic carPhysic)
        {
            this.carPhysic = carPhysic;
            state = State.waitStart;

            // Entering inProgress resets progress to zero, so the blend always restarts from the
            // starting pose.
            race.onStateChanged += (past, currentState, isRaceBreak) =>
            {
                if (currentState == RaceState.inProgress)
                {
                    state = State.interpolate;
                    progress = 0;
                }
            };

            acceleration = new float[samplesCount];

            current = this;
        }

        /// <summary>
        /// This runs once before the type is first used, so every instance shares these curves and
        /// starting values.
        /// </summary>
        static CarFallowNew()
        {
            fov_Velocity = Common.CurveDeserealize("0:60:0:0;80:70:0:0");
            offset_Y_byVelocity = Common.CurveDeserealize("0:1.05:0:0;70:1.2:0:0");

            offset_Z_byVelocity = Common.CurveDeserealize("0.00:6.20:0:0;79.5:7.5:0:0");

            offset_Z_byAcceleration = Common.CurveDeserealize("-5.1:-0.35:0.1369184:0.1369184;0:0:0.01002526:0.01002526;7.5:0.3:0.1402736:0.1402736;14.9:0.6:0.003294996:0.003294996");

            rotation_X_byVelocity = Common.CurveDeserealize("0:10:0:0;69.67875:5.475271:0:0");
            rotation_X_byAcceleration = Common.CurveDeserealize("0.5:0:-0.03529288:-0.03529288;8:-4.5:-2.074369:-2.074369;15:-9:0.003294996:0.003294996");

            interpolationProgress = Common.CurveDeserealize("0:0:0.0901951:0.0901951;0.3403448:0.3734847:2.123392:2.123392;0.5179385:0.7334937:1.409651:1.409651;1:1:0:0");

            // Worked example: the offset (2.98, 1.9, -2.52) has a length of about 4.34.
            // LookRotation(offset) * Vector3.forward * 4.34 rebuilds the same offset, and that is
            // where waitStart places the camera relative to the car.
            Vector3 camOffset = new Vector3(2.98f, 1.9f, -2.52f);
            startingDistance = camOffset.magnitude;
            startingOrbit = Quaternion.LookRotation(camOffset);
            startingRotation = Quaternion.Euler(25.9f, -63.01f, 2.88f);

            vibroByVelocity = Common.CurveDeserealize("26.5:0:0:0;32.01266:0.00310532:0.0008735736:0.0008735736;89.84854:0.02040254:-3.973578E-05:-3.973578E-05");
            vibroLengthByVelocity = Common.CurveDeserealize("35.12503:0.1994138:0:0;85:0.14:0:0");
            vibrationProgressCurve = Common.CurveDeserealize("0:0:0.2747518:0.2747518;0.03229547:0.1812355:4.798174:4.798174;0.1090917:0.2245497:3.730059:3.730059;0.14324:0.6219167:4.273057:4.273057;0.2573121:0.7832549:2.517998:2.517998;0.3345309:0.9929085:0.1174323:0.1174323;0.4364829:0.8745874:-0.9837747:-0.9837747;0.684774:0.794971:-1.630485:-1.630485;0.7754845:0.2722709:-2.070218:-2.070218;0.8165048:0.1416268:-1.009703:-1.009703;0.9095421:0.2553049:-1.141317:-1.141317;1:-0.001763582:-0.8578964:-0.8578964");
            vibrationProgressCurve2 = Common.CurveDeserealize("0:0.00702095:0.2747518:0.2747518;0.07365337:0.4175724:3.971159:3.971159;0.1601059:0.3465464:0.1983121:0.1983121;0.2393007:0.9049825:4.676878:4.676878;0.3620286:0.8419581:0.1174323:0.1174323;0.4772965:0.9933529:-1.319051:-1.319051;0.5507636:0.5886581:-0.711376:-0.711376;0.7263613:0.739912:-1.84074:-1.84074;0.8062609:0.2326358:-1.014508:-1.014508;0.9126606:0.5150611:-0.9509921:-0.9509921;1:0.005257368:-0.8578964:-0.8578964");

        }

        public override void Update()
        {
            base.Update();

            Vector3 carPosition = carPhysic.position;

            // graphs

            float currentVelocity = carPhysic.velocity.magnitude;
            // This is the speed change per second since the previous frame. pastVelocity starts at
            // zero, so the first frame reports the full speed as acceleration.
            float vAccel = (currentVelocity - pastVelocity) / Time.deltaTime;
            pastVelocity = currentVelocity;
            // insert accel
            acceleration[currentAccelSample] = vAccel;
            // A slot advances only once more than 0.03 s has passed, and leftover time is dropped
            // when the timer resets. At 60 fps a slot advances every second frame and the later
            // write wins, so the 25 slots span about 0.83 s.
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
            // Summing every slot and dividing by 25, the buffer size, gives the mean. Slots not
            // yet written hold zero and pull the mean toward zero early on.
            vAccel = 0;
            for (int i = 0; i < samplesCount; i++)
            {
                vAccel += acceleration[i];
            }

            //normalize
            vAccel /= 25f;

            // camera position and angles
            Vector3 vPosition = Vector3.zero;
            vPosition.y = offset_Y_byVelocity.Evaluate(currentVelocity);
            // The z value is negated, so larger curve values move the camera further back along
            // world -Z. Acceleration pushes it further back on top of the speed term.
            vPosition.z = -offset_Z_byVelocity.Evaluate(currentVelocity) - offset_Z_byAcceleration.Evaluate(vAccel);

            Vector3 angles;
            angles = new Vector3();
            // The speed and acceleration pitches add together. Only x is set, so the view has no
            // yaw or roll.
            angles.x += rotation_X_byVelocity.Evaluate(currentVelocity);
            angles.x += rotation_X_byAcceleration.Evaluate(vAccel);

            // The field of view follows speed on every frame, whatever the state.
            fov = fov_Velocity.Evaluate(currentVelocity);

            Quaternion vRotation = Quaternion.Euler(angles);


            vibrationDeley += Time.deltaTime;
            // A new vibration pulse starts once the current one has run its length.
            // vibrationLength starts at zero, so the first Update with elapsed time draws a pulse
            // and sets both curves before they are evaluated.
            if (vibrationDeley > vibrationLength)
            {
                // The next pulse lasts the speed-based length times a random factor between 0.9
                // and 1.1.
                vibrationLength = vibroLengthByVelocity.Evaluate(currentVelocity) * UnityEngine.Random.Range(0.9f, 1.1f);
                vibrationDeley = 0;
                // calculate vibration
                Vector2 vib = UnityEngine.Random.insideUnitCircle.normalized * vibroByVelocity.Evaluate(currentVelocity);
                Vector3 right = Vector3.right;
                Vector3 up = Vector3.up;
                vibrationOffset = right * vib.x + up * vib.y;

                // Each pulse picks one of the two shaping curves at random, independently for each
                // use.
                currentCurve = UnityEngine.Random.value < 0.5f ? vibrationProgressCurve : vibrationProgressCurve2;
                currentCurve2 = UnityEngine.Random.value < 0.5f ? vibrationProgressCurve : vibrationProgressCurve2;
            }

            // The pulse restarts as soon as the delay exceeds its length, so this ratio stays
            // within 0 to 1.
            float vibrationProgress = vibrationDeley / vibrationLength;

            Vector3 vVibrationOffset = vibrationOffset;
            vVibrationOffset.x *= currentCurve.Evaluate(vibrationProgress);
            vVibrationOffset.z *= currentCurve2.Evaluate(vibrationProgress);

            vPosition += vVibrationOffset;

            Vector3 overridePosition = Vector3.zero;
            Quaternion overrideRotation = Quaternion.identity;

            if (state == State.waitStart)
            {
                // In waitStart this rebuilds the fixed starting offset. Subtracting the car's
                // height makes the camera's world height independent of the car's height.
                overridePosition = startingOrbit * Vector3.forward * startingDistance;
                overridePosition.y -= carPosition.y;
                overrideRotation = startingRotation;
            }
            if (state == State.interpolate)
            {
                // At 0.75 per second, the blend lasts about 1.33 s.
                progress += Time.deltaTime * 0.75f;

                // Switching to fallow here, before the switch below, means the frame that ends the
                // blend already uses the follow pose.
                if (progress >= 1)
                {
                    state = State.fallow;
                }
                else
                {
                    float curveProgress = interpolationProgress.Evaluate(progress);
                    Quaternion targetOrbit = Quaternion.LookRotation(vPosition);
                    float targetDistance = vPosition.magnitude;

                    // The orbit direction moves linearly with progress, while the distance and the
                    // rotation follow the eased interpolationProgress curve.
                    overridePosition = Quaternion.Lerp(startingOrbit, targetOrbit, progress) * Vector3.forward * Mathf.Lerp(startingDistance, targetDistance, curveProgress);
                    // The height correction fades from the full car height to zero, so by the end
                    // the camera height is relative to the car.
                    overridePosition.y -= carPosition.y * (1f - progress);
                    overrideRotation = Quaternion.Lerp(startingRotation, vRotation, curveProgress);

                }
            }
            // Position is a world-aligned offset plus the car position, and the car's own rotation
            // is never applied. Both non-follow states use the override pose.
            switch (state)
            {
                case State.fallow:
                    {
                        camera.position = vPosition + carPosition;
                        camera.rotation = vRotation;
                        break;
                    }
                case State.waitStart:
                    {
                        camera.position = overridePosition + carPosition;
                        camera.rotation = overrideRotation;
                        break;
                    }
                case State.interpolate:
                    {
                        camera.position = overridePosition + carPosition;
                        camera.rotation = overrideRotation;
                        break;
                    }
            }


        }


        enum State
        {
            waitStart,
            interpolate,
            fallow
        }
    }
}
