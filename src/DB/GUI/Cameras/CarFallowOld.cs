/*
 * Chase camera that places itself relative to a car's physics body every frame, using static
 * animation curves keyed on speed and on a smoothed acceleration. It holds a fixed showcase pose
 * until the race passed to the constructor reports inProgress, blends toward the follow pose for
 * about three seconds, and then tracks the car directly. Each Update samples acceleration into a
 * ring buffer, derives offset, pitch and field of view from the curves, and adds a random shake
 * whose strength and period depend on speed. The static constructor builds the curves once for all
 * instances, and the last instance constructed is kept in the static current field.
 */
using System;
using UnityEngine;
using DB.Physic.Car;

namespace DB.GUI.Cameras
{
    public class CarFallowOld : LanteTra.UI.CameraController
    {
        /// <summary>
        /// Runs once before the class is first used, so every instance shares these parsed curves
        /// and the starting pose derived at the end.
        /// </summary>
        static CarFallowOld()
        {
            string str;
            #region curves
            // Evaluated with the car's speed in Update and written to fov in every state.
            fov_Velocity = LanteTra.Tools.Unity.Common.CurveDeserealize("0:60:0:0;80:70:0:0");
            #region Offser
            #region Y
            str = "0:1.05:0:0;70:1.2:0:0";
            offset_Y_byVelocity = LanteTra.Tools.Unity.Common.CurveDeserealize(str);
            #endregion
            #region Z
            offset_Z_byVelocity = LanteTra.Tools.Unity.Common.CurveDeserealize("0.00:6.20:0:0;79.5:7.5:0:0");

            // Evaluated with the averaged acceleration, not the raw per-frame value, so
            // single-frame spikes barely move the camera.
            str = "-5.1:-0.35:0.1369184:0.1369184;0:0:0.01002526:0.01002526;7.5:0.3:0.1402736:0.1402736;14.9:0.6:0.003294996:0.003294996";
            offset_Z_byAcceleration = LanteTra.Tools.Unity.Common.CurveDeserealize(str);
            #endregion
            #endregion
            #region Rotate
            #region X
            rotation_X_byVelocity = LanteTra.Tools.Unity.Common.CurveDeserealize("0:10:0:0;69.67875:5.475271:0:0");

            str = "0.5:0:-0.03529288:-0.03529288;8:-4.5:-2.074369:-2.074369;15:-9:0.003294996:0.003294996";
            rotation_X_byAcceleration = LanteTra.Tools.Unity.Common.CurveDeserealize(str);
            #endregion
            #endregion

            // Shapes the distance and rotation blend during the interpolate state; the orbit
            // direction there still uses linear progress.
            str = "0:0:0.0901951:0.0901951;0.436575:0.2693955:2.123392:2.123392;0.7590099:0.8673227:1.271765:1.271765;1:1:0:0";
            interpolationProgress = LanteTra.Tools.Unity.Common.CurveDeserealize(str);

            #region Vibrate
            #region VelocityRate
            str = "26.5:0:0:0;32.01266:0.00310532:0.0008735736:0.0008735736;89.84854:0.02040254:-3.973578E-05:-3.973578E-05";
            vibroByVelocity = LanteTra.Tools.Unity.Common.CurveDeserealize(str);
            #endregion
            #region LengthRate
            str = "35.12503:0.1994138:0:0;85:0.14:0:0";
            vibroLengthByVelocity = LanteTra.Tools.Unity.Common.CurveDeserealize(str);
            #endregion
            #region ProgressRate            
            // This curve and the next one are chosen at random for each shake period and evaluated
            // with that period's progress from 0 to 1.
            str = "0:0:0.2747518:0.2747518;0.03229547:0.1812355:4.798174:4.798174;0.1090917:0.2245497:3.730059:3.730059;0.14324:0.6219167:4.273057:4.273057;0.2573121:0.7832549:2.517998:2.517998;0.3345309:0.9929085:0.1174323:0.1174323;0.4364829:0.8745874:-0.9837747:-0.9837747;0.684774:0.794971:-1.630485:-1.630485;0.7754845:0.2722709:-2.070218:-2.070218;0.8165048:0.1416268:-1.009703:-1.009703;0.9095421:0.2553049:-1.141317:-1.141317;1:-0.001763582:-0.8578964:-0.8578964";
            vibrationProgressCurve = LanteTra.Tools.Unity.Common.CurveDeserealize(str);

            str = "0:0.00702095:0.2747518:0.2747518;0.07365337:0.4175724:3.971159:3.971159;0.1601059:0.3465464:0.1983121:0.1983121;0.2393007:0.9049825:4.676878:4.676878;0.3620286:0.8419581:0.1174323:0.1174323;0.4772965:0.9933529:-1.319051:-1.319051;0.5507636:0.5886581:-0.711376:-0.711376;0.7263613:0.739912:-1.84074:-1.84074;0.8062609:0.2326358:-1.014508:-1.014508;0.9126606:0.5150611:-0.9509921:-0.9509921;1:0.005257368:-0.8578964:-0.8578964";
            vibrationProgressCurve2 = LanteTra.Tools.Unity.Common.CurveDeserealize(str);

            #endregion
            #endregion
            #endregion

            // The length and direction of this offset become the showcase orbit: its magnitude is
            // sqrt(2.98² + 1.9² + 2.52²) ≈ 4.34 units. startingRotation sets the camera's own
            // orientation separately.
            var offset = new Vector3(2.98f, 1.9f, -2.52f);
            startingDistance = offset.magnitude;
            startingOrbit = Quaternion.LookRotation(offset);
            startingRotation = Quaternion.Euler(25.9f, -63.01f, 2.88f);
        }
        /// <summary>
        /// waitStart holds the showcase pose, interpolate blends toward the follow pose, and fallow
        /// tracks the car. Only the race handler enters interpolate, and only Update leaves it.
        /// </summary>
        enum State
        {
            waitStart,
            interpolate,
            fallow
        }
        State state = State.waitStart;

        DB.Physic.Car.CarPhysic carPhysic;
        private static AnimationCurve offset_Y_byVelocity;
        private static AnimationCurve offset_Z_byVelocity;
        private static AnimationCurve offset_Z_byAcceleration;

        private static AnimationCurve rotation_X_byVelocity;
        private static AnimationCurve rotation_X_byAcceleration;

        private static AnimationCurve interpolationProgress;

        private static AnimationCurve vibroByVelocity;
        private static AnimationCurve vibroLengthByVelocity;

        private static AnimationCurve vibrationProgressCurve;
        private static AnimationCurve vibrationProgressCurve2;
        private static AnimationCurve fov_Velocity;
        private static Quaternion startingOrbit;
        private static Quaternion startingRotation;
        private static float startingDistance;


        /// <summary>
        /// Set to the newest instance in the constructor and never cleared in this class.
        /// </summary>
        public static CarFallowOld current;

        public CarFallowOld(DB.Race.Race race, CarPhysic carPhysic)
            : base()
        {
            this.carPhysic = carPhysic;
            state = State.waitStart;
            // Fires on every change to inProgress, even when the camera is already following, so a
            // repeated event restarts the blend from progress 0.
            race.onStateChanged += (past, currentState, b) =>
            {
                if (currentState == DB.Race.RaceState.inProgress)
                {
                    state = State.interpolate;
                    progress = 0;
                }
            };

            // Ring buffer of samplesCount per-frame accelerations; it starts as zeros, so the
            // average ramps up during the first samples.
            acceleration = new float[samplesCount];

            current = this;
        }
        private float[] acceleration;
        private float vibrationDeley = 0;
        private float vibrationLength = 0;
        /// <summary>
        /// The averaging loop divides by the literal 25f, which matches this count, so a new count
        /// needs both places changed.
        /// </summary>
        private const int samplesCount = 25;
        private int currentAccelSample = 0;
        private float accelDelay = 0;
        private float progress = 0;
        public float velocity = 0;
        private float pastVelocity = 0;
        public override void Update()
        {
            base.Update();
            var position = carPhysic.position;
            float velocity = carPhysic.velocity.magnitude;

            // Acceleration is the change in speed magnitude per second between consecutive frames,
            // so braking gives negative values.
            float acceleration = (velocity - pastVelocity) / Time.deltaTime;
            pastVelocity = velocity;

            // The current slot is overwritten every frame and only advances once more than 0.03 s
            // has built up. At 60 fps (deltaTime ≈ 0.0167) it advances every second frame, so the
            // 25 slots cover about 0.75 s.
            this.acceleration[currentAccelSample] = acceleration;

            accelDelay += Time.deltaTime;
            if (accelDelay > 0.03f)
            {
                accelDelay = 0;
                currentAccelSample = currentAccelSample + 1;
                if (currentAccelSample >= samplesCount)
                    currentAccelSample = 0;
            }
            //get average acceleration
            acceleration = 0;
            // Averages all 25 slots, whether or not they have been written yet.
            for (int i = 0; i < samplesCount; i++)
                acceleration += this.acceleration[i]; acceleration /= 25f;
            //compute offset

            Vector3 offset = Vector3.zero;
            // Offset and rotation are world-space values added to the car position; the car's
            // heading is never read, so the camera does not turn with the car.
            offset.y = offset_Y_byVelocity.Evaluate((float)velocity);

            // Both Z terms are subtracted, so higher speed or stronger acceleration pushes the
            // camera further toward negative Z.
            offset.z += -offset_Z_byVelocity.Evaluate((float)velocity);
            offset.z -= offset_Z_byAcceleration.Evaluate((float)acceleration);

            //compute rotation
            Vector3 rotation = new Vector3();
            rotation.x += rotation_X_byVelocity.Evaluate((float)velocity);
            rotation.x += rotation_X_byAcceleration.Evaluate((float)acceleration);


            fov = fov_Velocity.Evaluate((float)velocity);


            Quaternion rot = Quaternion.Euler(rotation);


            vibrationDeley += Time.deltaTime;
            // On the first frame vibrationLength is 0, so this branch always runs and sets
            // currentCurve and currentCurve2 before they are evaluated below.
            if (vibrationDeley > vibrationLength)
            {
                // The new period is the speed curve's value scaled by a random factor between 0.9
                // and 1.1. The shake direction is a random unit vector in the X/Y plane, scaled by
                // the speed-based amplitude.
                vibrationLength = vibroLengthByVelocity.Evaluate((float)velocity) * UnityEngine.Random.Range(0.9f, 1.1f);
                vibrationDeley = 0;
                var vibroVec = UnityEngine.Random.insideUnitCircle.normalized * vibroByVelocity.Evaluate((float)velocity);
                vibrationOffset = Vector3.right * vibroVec.x + Vector3.up * vibroVec.y;
                // The two axes pick their shaping curve independently, so X and Z can follow
                // different shake profiles within one period.
                currentCurve = UnityEngine.Random.value < 0.5f ? vibrationProgressCurve : vibrationProgressCurve2;
                currentCurve2 = UnityEngine.Random.value < 0.5f ? vibrationProgressCurve : vibrationProgressCurve2;
            }
            // Runs from 0 up to just over 1 within a period. Only X is shaped by the curve; Y is
            // added at the full amplitude for the whole period.
            var vibrationProgress = vibrationDeley / vibrationLength;
            Vector3 vibroOffset = vibrationOffset;
            vibroOffset.x *= currentCurve.Evaluate(vibrationProgress);
            vibroOffset.z *= currentCurve2.Evaluate(vibrationProgress);
            offset += vibroOffset;



            Vector3 tempPos = Vector3.zero;
            Quaternion tempRotate = Quaternion.identity;

            // Subtracting the car's Y here and adding the car position back later fixes the camera
            // height to the orbit's 1.9 units. With the car at y = 3, the camera still sits at y =
            // 1.9.
            if (state == State.waitStart)
            {
                tempPos = startingOrbit * Vector3.forward * startingDistance;
                tempPos.y -= position.y;
                tempRotate = startingRotation;
            }
            if (state == State.interpolate)
            {
                // At 0.33 per second the blend lasts about 3.03 s. On the frame progress reaches 1
                // the state becomes fallow, and the switch below already uses the follow pose.
                progress += Time.deltaTime * 0.33f;
                if (progress >= 1)
                {
                    state = State.fallow;
                }
                else
                {
                    var progr = interpolationProgress.Evaluate(progress);
                    var endRotate = Quaternion.LookRotation(offset);
                    var endOffset = offset.magnitude;

                    // The orbit direction moves linearly from the showcase direction to the follow
                    // offset's direction, while distance and rotation follow the shaped progr. The
                    // height correction fades linearly from full to none.
                    tempPos = Quaternion.Lerp(startingOrbit, endRotate, progress) * Vector3.forward * Mathf.Lerp(startingDistance, endOffset, progr);
                    tempPos.y -= position.y * (1.0f - progress);
                    tempRotate = Quaternion.Lerp(startingRotation, rot, progr);
                }
            }
            // waitStart and interpolate both place the camera from tempPos and tempRotate; fallow
            // uses the raw offset and rotation.
            switch (state)
            {
                case State.fallow:
                    camera.position = offset + position;
                    camera.rotation = rot;
                    break;
                case State.waitStart:
                    camera.position = tempPos + position;
                    camera.rotation = tempRotate;
                    break;
                case State.interpolate:
                    camera.position = tempPos + position;
                    camera.rotation = tempRotate;
                    break;
            }

            return;
        }

        /// <summary>
        /// Chosen at each shake refresh in Update and reused every frame until the next refresh.
        /// </summary>
        Vector3 vibrationOffset;
        AnimationCurve currentCurve;
        AnimationCurve currentCurve2;
    }
}
