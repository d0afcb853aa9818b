using System;
using System.Collections.Generic;
using DB.GUI.Cameras;
using DB.Physic;
using LanteTra;
using LanteTra.Common;
using LanteTra.Tools.Unity;
using UnityEngine;

namespace DB.Race
{
    /// <summary>
    /// A recorded camera move: the camera's position and the point it looks at, each a path over
    /// time, played on a Handled camera controller with the environment's time scale. The paths'
    /// events go to eventProcessing, and "__complite__" once the end is reached (or at once on
    /// Complite).
    /// Saved form: {"camera": path, "target": path} with each path in PositionCurve's form.
    /// </summary>
    public class CameraAnimation
    {
        /// <summary>
        /// One of the two paths, moved by relativeOffset (and by the anchor's position when the
        /// animation has a relativeAnchor).
        /// </summary>
        public class Track
        {
            public readonly PositionCurve curve;
            public Vector3 relativeOffset;

            public Track(PositionCurve curve)
            {
                this.curve = curve;
            }
        }

        public readonly Track cameraPosition;
        public readonly Track targetPosition;

        /// <summary>
        /// When set, the paths are relative to this transform's position.
        /// </summary>
        public Transform relativeAnchor;

        public event Action<string> eventProcessing;

        LanteTra.Environment environment;
        Handled controller;
        Routine routine;
        bool playing;
        bool complited;

        CameraAnimation(PositionCurve camera, PositionCurve target)
        {
            cameraPosition = new Track(camera);
            targetPosition = new Track(target);
            // Only the camera path's events are raised, so "__complite__" comes once.
            cameraPosition.curve.eventProcessing += RaiseEvent;
        }

        public static CameraAnimation ParseJSON(Dictionary<string, object> root)
        {
            Dictionary<string, object> camera = root.GetJSON("camera");
            Dictionary<string, object> target = root.GetJSON("target");
            if (camera == null || target == null)
                throw new Exception("Camera animation invalid");
            return new CameraAnimation(PositionCurve.ParseJSON(camera), PositionCurve.ParseJSON(target));
        }

        /// <summary>
        /// Standard events of the camera files: "slowmo:&lt;scale&gt;" slows the current environment
        /// down to that time scale, "slowmo_end" brings it back to 1.
        /// </summary>
        public static void DefaultCameraEvents(string evnt)
        {
            LanteTra.Environment env = LanteTra.Environment.current;
            if (env == null || evnt == null)
                return;
            if (evnt == "slowmo_end")
            {
                env.timeScale = 1f;
            }
            else if (evnt.StartsWith("slowmo:"))
            {
                float scale;
                if (float.TryParse(evnt.Substring(7), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out scale))
                    env.timeScale = scale;
            }
        }

        /// <summary>
        /// Binds the animation to the environment whose frames (and time scale) drive it.
        /// </summary>
        public CameraAnimation Prepare(LanteTra.Environment environment, World world)
        {
            this.environment = environment;
            if (routine == null)
            {
                routine = new Routine(Update, 0f);
                environment.AddRoutine(routine);
            }
            return this;
        }

        public CameraAnimation SetCameraController(Handled controller)
        {
            this.controller = controller;
            Apply();
            return this;
        }

        public CameraAnimation Play()
        {
            playing = true;
            Apply();
            return this;
        }

        public void Pause()
        {
            playing = false;
        }

        /// <summary>
        /// Jumps to the end: the camera takes the last pose and "__complite__" is raised.
        /// </summary>
        public void Complite()
        {
            if (complited)
                return;
            cameraPosition.curve.playbackTime = cameraPosition.curve.duration;
            targetPosition.curve.playbackTime = cameraPosition.curve.duration;
            Apply();
            Finish();
        }

        /// <summary>
        /// Stops the animation for good; the camera keeps its last pose.
        /// </summary>
        public void Remove()
        {
            playing = false;
            complited = true;
            if (routine != null)
            {
                routine.Remove();
                routine = null;
            }
        }

        void Update(float deltaTime)
        {
            if (!playing || complited)
                return;
            float dT = deltaTime * (environment != null ? environment.timeScale : 1f);
            cameraPosition.curve.Update(dT);
            targetPosition.curve.Update(dT);
            Apply();
            cameraPosition.curve.CheckEvents();
        }

        void Apply()
        {
            if (controller == null)
                return;
            Vector3 anchor = relativeAnchor != null ? relativeAnchor.position : Vector3.zero;
            float t = cameraPosition.curve.lastFramesProgress;
            Vector3 position = cameraPosition.curve.Evaluate(t) + cameraPosition.relativeOffset + anchor;
            Vector3 target = targetPosition.curve.Evaluate(t) + targetPosition.relativeOffset + anchor;
            controller.cameraPosition = position;
            Vector3 look = target - position;
            if (look.sqrMagnitude > 1e-8f)
                controller.cameraRotation = Quaternion.LookRotation(look);
        }

        void RaiseEvent(string evnt)
        {
            if (evnt == "__complite__")
            {
                Finish();
                return;
            }
            if (eventProcessing != null)
                eventProcessing(evnt);
        }

        void Finish()
        {
            if (complited)
                return;
            complited = true;
            playing = false;
            if (eventProcessing != null)
                eventProcessing("__complite__");
        }
    }
}
