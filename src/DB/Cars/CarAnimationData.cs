/*
 * Stores keyframed car animations, reads and writes them as JSON, and plays them back by driving a
 * car's physics position, heading, steering, wheel spin and engine ratio. ParseJSON builds keys
 * with start times taken from frame numbers at 30 per second, loads three curves and enters
 * segment 0. SetCar must come before Play or Sample, because sampling writes to the stored
 * CarPhysic. Update advances progress, moves to the next segment when its start time is reached,
 * and raises labelled events through eventProcessing, ending with "__complite__" after the last
 * key.
 */
using LanteTra;
using System;
using UnityEngine;
using System.Collections.Generic;

using System.Text;
using LanteTra.Common;
using DB.Physic.Car;

namespace DB.Cars
{
    /// <summary>
    /// One key of a path on the ground plane: only x and z of position and handles are serialized,
    /// and frameTimeBegin is derived on load rather than stored.
    /// </summary>
    public struct CarAnimationFrame
    {
        public Vector3 position;
        public Vector3 forward, handleIn, handleOut;
        public Quaternion resultRotation;
        public String eventLabel;
        public bool smooth;
        public float yaw, roll, pitch;

        public int frame;
        public float frameTimeBegin, frameTimeEnd;
        public float hermitIn, hermitOut;

        /// <summary>
        /// Only position and forward are filled; other fields stay default. A smooth start key
        /// gives a cubic Bézier through a.position + handleOut and b.position + handleIn. Otherwise
        /// it is a straight line whose forward is the fixed direction from a to b, which is zero
        /// when both positions match.
        /// </summary>
        public static CarAnimationFrame Lerp(CarAnimationFrame a, CarAnimationFrame b, float t)
        {
            return new CarAnimationFrame
            {
                position = a.smooth ? LanteTra.Math.Interpolation.BezierCubic(a.position, a.position + a.handleOut,
                    b.position + b.handleIn, b.position, t) : Vector3.Lerp(a.position, b.position, t),

                forward = a.smooth ? LanteTra.Math.Interpolation.BezierCubicTangent(a.position, a.position + a.handleOut,
                    b.position + b.handleIn, b.position, t).normalized : (b.position - a.position).normalized,
            };
        }

        public void ToJSON(StringBuilder stream)
        {
            stream.Append("{");
            // Vectors are written as x_z strings; y is dropped and restored as 0 by ParseJSON.
            stream.Append("\"pos\":\"").Append(position.x).Append("_").Append(position.z).Append("\"");
            stream.Append(",\"hIn\":\"").Append(handleIn.x).Append("_").Append(handleIn.z).Append("\"");
            stream.Append(",\"hOut\":\"").Append(handleOut.x).Append("_").Append(handleOut.z).Append("\"");
            stream.Append(",\"smooth\":").Append(smooth?1:0);

            stream.Append(",\"f\":").Append(frame);
            stream.Append(",\"hI\":").Append(hermitIn.ToString(System.Globalization.CultureInfo.InvariantCulture));
            stream.Append(",\"hO\":").Append(hermitOut.ToString(System.Globalization.CultureInfo.InvariantCulture));

            // Omitted when null or empty; ParseJSON then reads it back as null.
            if(!String.IsNullOrEmpty(eventLabel))
                stream.Append(",\"n\":\"").Append(eventLabel).Append("\"");
            stream.Append("}");
        }

        public static CarAnimationFrame ParseJSON(Dictionary<string, object> json)
        {
            CarAnimationFrame frame = new CarAnimationFrame();

            // Expects pos, hIn and hOut as two numbers joined by an underscore; missing hermit
            // values default to 1.
            var vec2 = json.GetString("pos", null).Split(new char[] { '_' });
            frame.position = new Vector3(float.Parse(vec2[0]), 0, float.Parse(vec2[1]));

            vec2 = json.GetString("hIn", null).Split(new char[] { '_' });
            frame.handleIn = new Vector3(float.Parse(vec2[0]), 0, float.Parse(vec2[1]));

            vec2 = json.GetString("hOut", null).Split(new char[] { '_' });
            frame.handleOut = new Vector3(float.Parse(vec2[0]), 0, float.Parse(vec2[1]));

            // Any non-zero integer counts as smooth.
            frame.smooth = !(json.GetInt("smooth", 0) == 0);

            frame.frame = json.GetInt("f", 0);
            frame.hermitIn = json.GetFloat("hI", 1);
            frame.hermitOut = json.GetFloat("hO", 1);

            frame.eventLabel = json.GetString("n", null);

            return frame;
        }
    }


    public class CarAnimation
    {
        float duration;
        /// <summary>
        /// Playback time in seconds, scaled by speed and compared with the keys' frameTimeBegin
        /// values.
        /// </summary>
        float progress;
        public float speed = 1;
        bool _isPlaying;

        public event Action<CarAnimation, string> eventProcessing;

        public AnimationCurve driftCurve;
        public AnimationCurve steerCurve;
        public AnimationCurve ratiosCurve;

        public List<CarAnimationFrame> keys;
        Car car;

        /// <summary>
        /// Added to the sampled x and z, shifting the whole path on the ground.
        /// </summary>
        public Vector3 animationOffset = Vector3.zero;

        public bool isPlaying
        {
            get { return _isPlaying; }
        }

        public CarAnimation(int keysCount)
        {
            keys = new List<CarAnimationFrame>(keysCount);
        }

        public void SetCar(Car car)
        {
            this.car = car;
            UnityEngine.Debug.Log("SetCar to animation!");
            carPhisic = this.car.physic;


            // Wheel rotation is locked while Sample sets wheel angular velocity itself;
            // RemoveFromCar unlocks it and zeroes every wheel's spin.
            carPhisic.LockWheelsRotation(true);
        }

        public void RemoveFromCar()
        {
            UnityEngine.Debug.Log("Remove animtionFromCar");
            var phys = carPhisic;
            var wheels = phys.suspensionPhysic;
            phys.LockWheelsRotation(false);

            for (int i = 0; i < wheels.Length; i++)
                wheels[i].angularVelocity = 0;
        }

        public void Play()
        {
            _isPlaying = true;
        }

        public void Pause()
        {
            _isPlaying = false;
            var phys = car.physic;
            var wheels = phys.suspensionPhysic;
            for (int i = 0; i < wheels.Length; i++)
                wheels[i].angularVelocity = 0;
        }

        private int currentSegment;
        private float segmentLength;

        public void Update(float dT)
        {
            if (!isPlaying)
                return;
            progress += dT * speed;

            // On the last segment currentFrame and nextFrame are the same key, so this test is
            // always true there. One final sample is taken, playback pauses and "__complite__" is
            // raised, after which the Sample below still runs.
            if (progress >= nextFrame.frameTimeBegin)
            {
                if (currentSegment < keys.Count - 1)
                    ChangeSegment(currentSegment + 1);
                else
                {
                    Sample(dT);
                    Pause();

                    if (eventProcessing != null)
                        eventProcessing(this, "__complite__");
                }
            }

            Sample(dT);
        }

        CarAnimationFrame currentFrame;
        CarAnimationFrame nextFrame;

        Vector3 pastPosition;
        Vector3 pastForward = Vector3.forward;

        public void Sample(float dT = 1)
        {
            // Normalized position inside the current segment. Example: keys at frames 0 and 30
            // start at 0 and 1 s, so progress 0.25 gives t 0.25. On segment 1 globalT would be
            // 1.25, so the curves are keyed by segment index plus fraction. On the last segment
            // segmentLength is 99, which keeps t small.
            float t = (progress - currentFrame.frameTimeBegin) / segmentLength;
            // t is reshaped by HermiteCubicSimple using the outgoing and incoming hermit values
            // before interpolating, so the pace along a segment can differ from linear time.
            float timeSpeedFactor = LanteTra.Math.Interpolation.HermiteCubicSimple(currentFrame.hermitOut, nextFrame.hermitIn, t);
            CarAnimationFrame sampledFrame = CarAnimationFrame.Lerp(currentFrame, nextFrame, timeSpeedFactor);

            float globalT = t + currentSegment;

            var carPhisic = this.carPhisic;

            // Only x and z come from the animation; y is kept from the physics.
            var newPosition = carPhisic.position;

            newPosition.x = sampledFrame.position.x + animationOffset.x;
            newPosition.z = sampledFrame.position.z + animationOffset.z;

            carPhisic.position = newPosition;

            var car_rotation = carPhisic.rotation;
            var euler_car_rotation = car_rotation.eulerAngles;

            // A zero direction, as on the last segment where both keys coincide, gives no usable
            // look rotation, so the last non-zero forward is reused.
            if (sampledFrame.forward == Vector3.zero)
                sampledFrame.forward = pastForward;
            else
                pastForward = sampledFrame.forward;
            var looknrotation = Quaternion.LookRotation(sampledFrame.forward, Vector3.up);


            if (driftCurve != null)
            {
                // The drift curve adds a yaw in degrees on top of the path direction. Only the
                // resulting yaw replaces the car's; pitch and roll are kept.
                looknrotation = Quaternion.Euler(0, driftCurve.Evaluate(globalT), 0) * looknrotation;
            }

            euler_car_rotation.y = looknrotation.eulerAngles.y;

            if (steerCurve != null)
                carPhisic.control.steerAngle = -steerCurve.Evaluate(globalT)*Mathf.Deg2Rad;

            var suspensions = carPhisic.suspensionPhysic;

            Vector3 realVelocity = newPosition - pastPosition;
            if (suspensions != null)
            {
                for (int i = 0; i < suspensions.Length; i++)
                {
                    Suspension susp = suspensions[i];
                    // Wheel spin matches the car's actual displacement along each wheel's forward
                    // axis: distance / (radius × dT). Example: 0.5 forward in dT 0.02 with radius
                    // 0.33 gives about 75.8. SetPlaybackTime calls Sample with the default dT of
                    // 1.
                    susp.angularVelocity = Vector3.Dot(susp.forwardDirection, realVelocity) / (susp.currentWhlRadius * dT);
                }
            }
            carPhisic.rotation = Quaternion.Euler(euler_car_rotation);
            carPhisic.rotationInv = Quaternion.Inverse(carPhisic.rotation);

            if (carPhisic.engine != null)
                carPhisic.engine.currentRatio = Mathf.Lerp(60, carPhisic.engine.maxRatios, ratiosCurve.Evaluate(globalT));

            // Kept for the next sample's displacement.
            pastPosition = newPosition;
        }

        void ChangeSegment(int segment)
        {
            // The final key has no successor, so both frames use it and the segment length is set
            // to 99.
            if (segment == keys.Count - 1)
            {
                currentFrame = nextFrame = keys[segment];
                segmentLength = 99;
            }
            else
            {
                currentFrame = keys[segment];
                nextFrame = keys[segment + 1];
                segmentLength = nextFrame.frameTimeBegin - currentFrame.frameTimeBegin;
            }

            // Labels fire on entering a segment, including from SetPlaybackTime; during ParseJSON
            // no handler is attached yet.
            if(currentFrame.eventLabel != null)
                if (eventProcessing != null)
                    eventProcessing(this, currentFrame.eventLabel);

            currentSegment = segment;
        }

        public void SetPlaybackTime(float time)
        {
            // Picks the first segment whose next key starts at or after time. Example: keys at 0,
            // 1 and 2 s with time 1.5 select segment 1, then sample at t 0.5. A time past the last
            // key leaves playback unchanged.
            for (int i = 0; i < keys.Count - 1; i++)
            {
                if (keys[i + 1].frameTimeBegin >= time)
                {
                    progress = time;
                    ChangeSegment(i);
                    Sample();
                    break;
                }
            }
        }

        CarPhysic carPhisic;

        public void ToJSON(StringBuilder stream)
        {
            stream.Append("{")
                .Append("\"keys\":[");

            for (int i = 0; i < keys.Count; i++)
            {
                if (i != 0)
                    stream.Append(",");

                keys[i].ToJSON(stream);
            }

            stream.Append("]");

            // Each curve is embedded as a quoted string produced by CurveSerilize.
            stream.Append(",\"drift\":\"").Append(LanteTra.Tools.Unity.Common.CurveSerilize(driftCurve)).Append("\"");
            stream.Append(",\"steer\":\"").Append(LanteTra.Tools.Unity.Common.CurveSerilize(steerCurve)).Append("\"");
            stream.Append(",\"ratios\":\"").Append(LanteTra.Tools.Unity.Common.CurveSerilize(ratiosCurve)).Append("\"");

            stream.Append("}");
        }

        /// <summary>
        /// Event, which car on complited play-animation
        /// </summary>
        public static void RemoveAfterComplite(CarAnimation animation, string evnt)
        {
            // Its signature matches eventProcessing. It reacts only to the completion label, then
            // clears the car's animation reference.
            if (evnt == "__complite__")
            {
                animation.car.animation = null;
                UnityEngine.Debug.Log("Remove animation!");
            }
        }

        public static CarAnimation ParseJSON(Dictionary<string, object> json)
        {
            // A missing keys array throws. An empty array is accepted here, but ChangeSegment(0)
            // below needs at least one key.
            var keysList = json.GetArray("keys", -1);

            if (keysList == null)
                throw new Exception("Animation file invalid");

            CarAnimation animation = new CarAnimation(keysList.Count);
            for (int i = 0; i < keysList.Count; i++)
            {
                var keyFrame = CarAnimationFrame.ParseJSON(keysList.GetJSON(i));

                // Frame numbers are converted at 30 per second: frame 45 starts at 1.5 s.
                keyFrame.frameTimeBegin = (float)keyFrame.frame / 30f;

                animation.keys.Add(keyFrame);
            }

            string curveStr = json.GetString("drift", null);

            if (curveStr != null)
                animation.driftCurve = LanteTra.Tools.Unity.Common.CurveDeserealize(curveStr);
            else
                animation.driftCurve = AnimationCurve.Linear(0, 0, 1, 0);

            curveStr = json.GetString("steer", null);
            if (curveStr != null)
                animation.steerCurve = LanteTra.Tools.Unity.Common.CurveDeserealize(curveStr);
            else
                animation.steerCurve = AnimationCurve.Linear(0, 0, 1, 0);

            curveStr = json.GetString("ratios", null);
            if (curveStr != null)
                animation.ratiosCurve = LanteTra.Tools.Unity.Common.CurveDeserealize(curveStr);
            else
                animation.ratiosCurve = AnimationCurve.Linear(0, 0, 1, 0);

            // Loads the first segment so that Update and Sample have frames and a segment length
            // from the start.
            animation.ChangeSegment(0);

            return animation;
        }
    }
}
