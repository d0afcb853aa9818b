// Stand-in for AR Foundation 1.0's ARSubsystemManager and the AR device under it: a device with no camera feed that reports its state and, when the host setting AR_DEVICE gives it one, the floor ahead as a plane.
using System;
using System.Collections.Generic;
using UnityEngine.Experimental.XR;

namespace UnityEngine.XR.ARFoundation
{
    public enum ARSystemState
    {
        None,
        Unsupported,
        CheckingAvailability,
        NeedsInstall,
        Installing,
        Ready,
        SessionInitializing,
        SessionTracking
    }

    public struct ARSystemStateChangedEventArgs
    {
        public ARSystemStateChangedEventArgs(ARSystemState state)
        {
            this.state = state;
        }

        public ARSystemState state { get; private set; }
    }

    /// <summary>
    /// The AR subsystems. The state moves as a session runs (see <see cref="ARSession"/>):
    /// CheckingAvailability, then Ready (or Unsupported: this machine has no AR device, unless the
    /// host setting AR_DEVICE is set), then SessionInitializing; once the session runs the device sees
    /// the floor (one level plane ahead of its camera and below it) and tracking (SessionTracking)
    /// starts.
    /// </summary>
    public static class ARSubsystemManager
    {
        private static ARSystemState state = ARSystemState.None;
        private static bool running;

        /// <summary>The planes the device currently sees.</summary>
        internal static readonly Dictionary<TrackableId, BoundedPlane> planes = new Dictionary<TrackableId, BoundedPlane>();
        /// <summary>Bumped whenever the planes change, so plane managers know to look again.</summary>
        internal static int planesVersion;

        public static event Action<ARSystemStateChangedEventArgs> systemStateChanged;

        public static ARSystemState systemState
        {
            get { return state; }
            private set
            {
                if (state == value)
                    return;
                state = value;
                if (systemStateChanged != null)
                    systemStateChanged(new ARSystemStateChangedEventArgs(value));
            }
        }

        public static bool sessionRunning
        {
            get { return running; }
        }

        public static void CreateSubsystems()
        {
            if (systemState == ARSystemState.None)
                systemState = ARSystemState.CheckingAvailability;
        }

        public static void StartSubsystems()
        {
            running = true;
        }

        public static void StopSubsystems()
        {
            running = false;
            if (systemState == ARSystemState.SessionInitializing || systemState == ARSystemState.SessionTracking)
                systemState = ARSystemState.Ready;
        }

        public static void DestroySubsystems()
        {
            running = false;
            planes.Clear();
            planesVersion++;
            systemState = ARSystemState.None;
        }

        /// <summary>One step of the device, once a frame while a session is enabled.</summary>
        internal static void Step()
        {
            switch (systemState)
            {
                case ARSystemState.None:
                    CreateSubsystems();
                    break;
                case ARSystemState.CheckingAvailability:
                    // The host setting AR_DEVICE (any value) says this machine has an AR device.
                    systemState = string.IsNullOrEmpty(System.Environment.GetEnvironmentVariable("AR_DEVICE")) ? ARSystemState.Unsupported : ARSystemState.Ready;
                    break;
                case ARSystemState.Ready:
                    if (running)
                        systemState = ARSystemState.SessionInitializing;
                    break;
                case ARSystemState.SessionInitializing:
                    if (running && planes.Count == 0)
                        SeeTheFloor();
                    if (running && planes.Count > 0)
                        systemState = ARSystemState.SessionTracking;
                    break;
            }
        }

        /// <summary>
        /// The device sees the floor: it is held 1.4 m above it and tilted 35 degrees down, so its
        /// camera (the one its pose drives) looks at a level plane 3 m square, 2 m ahead of it.
        /// </summary>
        static void SeeTheFloor()
        {
            foreach (Camera camera in Camera.allCameras)
            {
                if (camera.GetComponent<SpatialTracking.TrackedPoseDriver>() == null)
                    continue;
                camera.transform.localRotation = Quaternion.Euler(35f, 0f, 0f);
                planes[default(TrackableId)] = new BoundedPlane(new Pose(camera.transform.position + new Vector3(0f, -1.4f, 2f), Quaternion.identity), new Vector2(3f, 3f));
                planesVersion++;
            }
        }

        #region the device's planes (test controls)
        internal static void Reset()
        {
            planes.Clear();
            planesVersion++;
            running = false;
            state = ARSystemState.None;
        }
        #endregion
    }
}
