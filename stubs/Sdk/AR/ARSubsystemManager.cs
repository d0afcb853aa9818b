// Stand-in for AR Foundation 1.0's ARSubsystemManager and the AR device under it: a device with no camera feed that reports its state and the planes it is given.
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
    /// CheckingAvailability, then Ready (or Unsupported: this machine has no AR device, unless a test
    /// says it has one), then
    /// SessionInitializing; there is no camera feed, so tracking (SessionTracking) starts only once
    /// the device has been given a plane.
    /// </summary>
    public static class ARSubsystemManager
    {
        private static ARSystemState state = ARSystemState.None;
        private static bool running;

        /// <summary>Whether the device supports AR: this machine has no AR device; a test may give it one.</summary>
        internal static bool deviceSupported = false;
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
                    systemState = deviceSupported ? ARSystemState.Ready : ARSystemState.Unsupported;
                    break;
                case ARSystemState.Ready:
                    if (running)
                        systemState = ARSystemState.SessionInitializing;
                    break;
                case ARSystemState.SessionInitializing:
                    if (running && planes.Count > 0)
                        systemState = ARSystemState.SessionTracking;
                    break;
            }
        }

        #region the device's planes (test controls)
        internal static void Reset()
        {
            planes.Clear();
            planesVersion++;
            running = false;
            deviceSupported = false;
            state = ARSystemState.None;
        }
        #endregion
    }
}
