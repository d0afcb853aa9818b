/*
 * Plays back a recorded car motion on a car's physics. A PositionCurve supplies x/z position and
 * heading. The other curves, each read at the position curve's lastFramesProgress, set extra yaw,
 * steering, engine ratio, roll and pitch torque through the base class's fake physics modifier,
 * and wheel skid. Wheel spin comes from the distance moved between frames. ParseJSON builds an
 * instance, fills missing curves with flat zero lines and calls Prepare to wire curve events;
 * ToJSON writes the same keys back. Update advances the curve, samples the pose and then checks
 * events. SetCar must have run first, because Sample writes into carPhisic.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DB.Physic.Car;
using DB;
using LanteTra.Tools.Unity;
using LanteTra.Common;

namespace DB.Cars.Animator
{
    public class SerializedAnimator : Animator
    {

        /// <summary>
        /// Drives playback: its Sample gives position and direction, and its lastFramesProgress is
        /// the time at which every other curve is evaluated.
        /// </summary>
        public PositionCurve position;

        //All coures are takes from [begin of rendering ... position.duration];
        public AnimationCurve driftCurve;//SerializedAnimator Yaw rotation (degress)
        public AnimationCurve steerCurve;// Serialized steer angle curver (degress)
        public AnimationCurve ratiosCurve;//Serialized RPM curver (percents)
        public AnimationCurve rollCurve;//Serialized roll curve (degress)
        public AnimationCurve pitchCurve;//Serialized pitch curver (degress)
        public AnimationCurve skidF;//Serialized Skid percent amount curve at forward wheels (0x skid...1 - max skid)
        public AnimationCurve skidR;//Serialized Skid percent amount curve at rear wheels (0x skid ... 1 - max skid)
        //Other settigs

        public Vector3 positionOffset;
        /// <summary>
        /// Position from the previous Sample, taken before animationOffset is added. It starts at
        /// zero, so the first frame's wheel spin uses the full distance from the origin.
        /// </summary>
        private Vector3 pastPosition;//pastPosition

        public SerializedAnimator() { }

        /// <summary>
        /// Raised for every curve event after the built-in handling, including event names this
        /// class does not recognise.
        /// </summary>
        public event Action<SerializedAnimator, string> eventProcessing;

        /// <summary>
        /// Subscribes to the position curve's events. Each call adds another subscription, so it
        /// should run once per instance; ParseJSON already calls it.
        /// </summary>
        public SerializedAnimator Prepare()
        {
            position.eventProcessing += CurveEvents;
            return this;
        }

        void CurveEvents(string evnt)
        {
            switch (evnt)
            {
                // Completion pauses the animator, which also zeroes the car's velocities and wheel
                // spin.
                case "__complite__":
                    Pause();
                    break;
                case "__gear_change__":
                    car.physic.gearBox.FakeChange();
                    break;
            }

            if (eventProcessing != null)
                eventProcessing(this, evnt);
        }

        public override void SetPlaybackTime(float time)
        {
            // The curve time is set first so that the base call's Sample(1) reads the pose at the
            // new time.
            position.playbackTime = time;
            base.SetPlaybackTime(time);
        }

        /// <summary>
        /// Samples current animation pose
        /// </summary>
        public override void Sample(float dT = 1)
        {
            // Keeps dT at 0.01 or above because it divides the wheel angular velocity below.
            if (dT <= 0.01f)
                dT = 0.01f;

            var pPosition = position.Sample(dT);

            CarPhysic targetPhisic = carPhisic;
            // Only x and z come from the curve; height stays whatever the physics already had.
            Vector3 targetPosition = targetPhisic.position;
            targetPosition.x = pPosition.position.x;
            targetPosition.z = pPosition.position.z;
            targetPhisic.position = targetPosition + animationOffset;

            Quaternion targetRotation = targetPhisic.rotation;
            Vector3 targetRotationAngles = targetRotation.eulerAngles;
            Quaternion targetRotationFromDirection = Quaternion.LookRotation(pPosition.direction, Vector3.up);


            // Adds the drift angle in degrees around the vertical axis before the yaw is
            // extracted. For example, a direction facing +Z (yaw 0) with drift 15 gives yaw 15.
            if (driftCurve != null)
                targetRotationFromDirection = Quaternion.Euler(0, driftCurve.Evaluate(position.lastFramesProgress), 0) * targetRotationFromDirection;

            //Yaw
            targetRotationAngles.y = targetRotationFromDirection.eulerAngles.y;
            // Only yaw is replaced, so pitch and roll stay with the physics. rotationInv is
            // refreshed on the next line so the two stay consistent.
            targetPhisic.rotation = Quaternion.Euler(targetRotationAngles);
            targetPhisic.rotationInv = Quaternion.Inverse(targetPhisic.rotation);

            //Steer
            if (steerCurve != null)
                targetPhisic.control.steerAngle = -steerCurve.Evaluate(position.lastFramesProgress) * Mathf.Deg2Rad;
            //RPM
            if (ratiosCurve != null && targetPhisic.engine != null)
                targetPhisic.engine.currentRatio = Mathf.Lerp(60, targetPhisic.engine.maxRatios, ratiosCurve.Evaluate(position.lastFramesProgress));
            //Roll / Pitch
            if (phisicModif != null)
            {
                if (rollCurve != null)
                    phisicModif.loaclTorque.z = rollCurve.Evaluate(position.lastFramesProgress) * animationTorques.x;
                if (pitchCurve != null)
                    phisicModif.loaclTorque.x = pitchCurve.Evaluate(position.lastFramesProgress) * animationTorques.y;
            }

            //Skid
            if (skidR != null && targetPhisic.suspensionPhysic != null)
            {
                float value = skidR.Evaluate(position.lastFramesProgress);
                // Rear skid is written to suspension entries 0 and 1 and front skid to entries 2
                // and 3, so at least four entries are needed.
                targetPhisic.suspensionPhysic[0].skidValue = value;
                targetPhisic.suspensionPhysic[1].skidValue = value;
            }

            if (skidF != null && targetPhisic.suspensionPhysic != null)
            {
                float value = skidF.Evaluate(position.lastFramesProgress);
                targetPhisic.suspensionPhysic[2].skidValue = value;
                targetPhisic.suspensionPhysic[3].skidValue = value;
            }

            //Wheel rotation fake velocity

            Vector3 velocity = targetPosition - pastPosition;

            if (targetPhisic.suspensionPhysic != null)
                foreach (Suspension w in targetPhisic.suspensionPhysic)
                    w.angularVelocity = Vector3.Dot(w.forwardDirection, velocity) / (w.currentWhlRadius * dT);

            pastPosition = targetPosition;
        }


        /// <summary>
        /// Throws if there is no "position" object. Any curve key that is absent becomes
        /// AnimationCurve.Linear(0,0,1,0), so Sample never sees a null curve from this path.
        /// </summary>
        public static SerializedAnimator ParseJSON(Dictionary<string, System.Object> root)
        {
            SerializedAnimator animator = new SerializedAnimator();
            var pos = root.GetJSON("position");
            if (pos == null)
                throw new Exception("Animation file invalid");

            animator.position = PositionCurve.ParseJSON(pos);


            var serField = root.GetString("drift", null);
            if (serField == null) animator.driftCurve = AnimationCurve.Linear(0, 0, 1, 0); else animator.driftCurve = Common.CurveDeserealize(serField);

            serField = root.GetString("steer", null);
            if (serField == null) animator.steerCurve = AnimationCurve.Linear(0, 0, 1, 0); else animator.steerCurve = Common.CurveDeserealize(serField);

            serField = root.GetString("ratios", null);
            if (serField == null) animator.ratiosCurve = AnimationCurve.Linear(0, 0, 1, 0); else animator.ratiosCurve = Common.CurveDeserealize(serField);

            serField = root.GetString("roll", null);
            if (serField == null) animator.rollCurve = AnimationCurve.Linear(0, 0, 1, 0); else animator.rollCurve = Common.CurveDeserealize(serField);

            serField = root.GetString("pitch", null);
            if (serField == null) animator.pitchCurve = AnimationCurve.Linear(0, 0, 1, 0); else animator.pitchCurve = Common.CurveDeserealize(serField);

            serField = root.GetString("skidR", null);
            if (serField == null) animator.skidR = AnimationCurve.Linear(0, 0, 1, 0); else animator.skidR = Common.CurveDeserealize(serField);

            serField = root.GetString("skidF", null);
            if (serField == null) animator.skidF = AnimationCurve.Linear(0, 0, 1, 0); else animator.skidF = Common.CurveDeserealize(serField);


            // Actual data set
            animator.Prepare();

            return animator;
        }

        /// <summary>
        /// Writes the position object and then the seven curves as quoted strings, under the same
        /// keys that ParseJSON reads.
        /// </summary>
        public void ToJSON(StringBuilder stream)
        {
            stream.Append("{");

            //position
            stream.Append("\"position\":"); position.ToJSON(stream);

            //rolls
            stream.Append(",\"roll\":\"").Append(Common.CurveSerilize(rollCurve)).Append('"');
            //pitch
            stream.Append(",\"pitch\":\"").Append(Common.CurveSerilize(pitchCurve)).Append('"');
            //steer
            stream.Append(",\"steer\":\"").Append(Common.CurveSerilize(steerCurve)).Append('"');
            //rpm
            stream.Append(",\"ratios\":\"").Append(Common.CurveSerilize(ratiosCurve)).Append('"');
            //yaw
            stream.Append(",\"drift\":\"").Append(Common.CurveSerilize(driftCurve)).Append('"');
            //skids
            stream.Append(",\"skidF\":\"").Append(Common.CurveSerilize(skidF)).Append('"');
            stream.Append(",\"skidR\":\"").Append(Common.CurveSerilize(skidR)).Append('"');

            stream.Append("}");
        }

        /// <summary>
        /// Matches the eventProcessing signature. On completion it clears the car's animator
        /// reference so the car stops using this instance.
        /// </summary>
        public static void RemoveAfterComplite(SerializedAnimator animation, string evnt)
        {
            //if complite event recieved
            if (evnt == "__complite__")
                animation.car.animator = null;
        }

        /// <summary>
        /// Updates animation
        /// </summary>
        /// <param name="dT">Delta time</param>
        public override void Update(float dT)
        {
            if (!_isPlaying)
                return;

            // Order matters: progress and the position curve advance first, base.Update then
            // samples the new pose, and events are checked last, so a completion pause comes after
            // the final pose.
            progress += dT;
            position.Update(dT);
            base.Update(dT);
            position.CheckEvents();
        }

    }

}
