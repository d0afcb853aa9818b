// Stand-in for AR Foundation 1.0's components (ARSession, ARSessionOrigin, ARCameraBackground, ARPlane, ARPlaneManager, ARRaycastHit).
using System;
using System.Collections.Generic;
using UnityEngine.Experimental.XR;

namespace UnityEngine.XR.ARFoundation
{
    /// <summary>Runs the AR session while enabled: the device steps once a frame.</summary>
    public class ARSession : MonoBehaviour
    {
        void OnEnable()
        {
            ARSubsystemManager.CreateSubsystems();
            ARSubsystemManager.StartSubsystems();
        }

        void Update()
        {
            ARSubsystemManager.Step();
        }

        void OnDisable()
        {
            ARSubsystemManager.StopSubsystems();
        }
    }

    /// <summary>Would draw the camera feed behind the scene; this device has none.</summary>
    public class ARCameraBackground : MonoBehaviour
    {
    }

    public struct ARRaycastHit
    {
        public ARRaycastHit(TrackableId trackableId, Pose pose, float distance, TrackableType hitType)
        {
            this.trackableId = trackableId;
            this.pose = pose;
            this.distance = distance;
            this.hitType = hitType;
        }

        public TrackableId trackableId { get; private set; }
        public Pose pose { get; private set; }
        public float distance { get; private set; }
        public TrackableType hitType { get; private set; }
    }

    /// <summary>The origin of session space; its child camera is the device's camera.</summary>
    public class ARSessionOrigin : MonoBehaviour
    {
        /// <summary>
        /// In this stub the camera is looked up among the children on every get and cannot be set.
        /// AR Foundation's ARSessionOrigin instead keeps the camera as an assignable property.
        /// </summary>
        public Camera camera
        {
            get { return GetComponentInChildren<Camera>(); }
        }

        /// <summary>
        /// Casts a ray from a screen point through the session camera against the planes the device
        /// sees; hits are sorted nearest first. PlaneWithinBounds counts a hit only inside a plane's
        /// bounds, PlaneWithinInfinity anywhere on it.
        /// </summary>
        public bool Raycast(Vector3 screenPoint, List<ARRaycastHit> hitResults, TrackableType trackableTypes = TrackableType.All)
        {
            if (hitResults == null)
                throw new ArgumentNullException("hitResults");
            hitResults.Clear();
            Camera cam = camera;
            if (cam == null || !ARSubsystemManager.sessionRunning)
                return false;
            Ray ray = cam.ScreenPointToRay(screenPoint);
            foreach (BoundedPlane plane in ARSubsystemManager.planes.Values)
            {
                float enter;
                if (!plane.Plane.Raycast(ray, out enter) || enter < 0f)
                    continue;
                Vector3 point = ray.GetPoint(enter);
                TrackableType type;
                if ((trackableTypes & TrackableType.PlaneWithinBounds) != 0 && plane.ContainsInBounds(point))
                    type = TrackableType.PlaneWithinBounds;
                else if ((trackableTypes & TrackableType.PlaneWithinInfinity) != 0)
                    type = TrackableType.PlaneWithinInfinity;
                else
                    continue;
                hitResults.Add(new ARRaycastHit(plane.Id, new Pose(point, plane.Pose.rotation), enter, type));
            }
            hitResults.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hitResults.Count > 0;
        }
    }

    /// <summary>A plane the device sees, as a scene object.</summary>
    public class ARPlane : MonoBehaviour
    {
        public event Action<ARPlane> updated;

        public BoundedPlane boundedPlane { get; private set; }

        public Vector2 extents
        {
            get { return boundedPlane.Size * 0.5f; }
        }

        internal void SetPlane(BoundedPlane plane)
        {
            boundedPlane = plane;
            transform.position = plane.Pose.position;
            transform.rotation = plane.Pose.rotation;
            if (updated != null)
                updated(this);
        }
    }

    public struct ARPlaneAddedEventArgs
    {
        public ARPlaneAddedEventArgs(ARPlane plane)
        {
            this.plane = plane;
        }

        public ARPlane plane { get; private set; }
    }

    /// <summary>Makes an ARPlane (from planePrefab when set) for each plane the device sees and keeps it up to date.</summary>
    public class ARPlaneManager : MonoBehaviour
    {
        private readonly Dictionary<TrackableId, ARPlane> planes = new Dictionary<TrackableId, ARPlane>();
        private int seenVersion = -1;

        public GameObject planePrefab { get; set; }

        /// <summary>
        /// This stub raises only planeAdded, and it raises it from Update when it first sees a
        /// plane. AR Foundation's ARPlaneManager also has planeUpdated and planeRemoved events.
        /// </summary>
        public event Action<ARPlaneAddedEventArgs> planeAdded;

        public ARPlane TryGetPlane(TrackableId planeId)
        {
            ARPlane plane;
            return planes.TryGetValue(planeId, out plane) ? plane : null;
        }

        void Update()
        {
            if (!ARSubsystemManager.sessionRunning || seenVersion == ARSubsystemManager.planesVersion)
                return;
            seenVersion = ARSubsystemManager.planesVersion;

            foreach (TrackableId id in new List<TrackableId>(planes.Keys))
            {
                if (ARSubsystemManager.planes.ContainsKey(id))
                    continue;
                ARPlane gone = planes[id];
                planes.Remove(id);
                if (gone != null)
                    Destroy(gone.gameObject);
            }
            foreach (BoundedPlane bounded in ARSubsystemManager.planes.Values)
            {
                ARPlane plane;
                if (planes.TryGetValue(bounded.Id, out plane))
                {
                    if (!bounded.Equals(plane.boundedPlane))
                        plane.SetPlane(bounded);
                    continue;
                }
                GameObject go = planePrefab != null ? Instantiate(planePrefab) : new GameObject();
                go.name = "ARPlane " + bounded.Id;
                go.transform.parent = transform;
                plane = go.GetComponent<ARPlane>();
                if (plane == null)
                    plane = go.AddComponent<ARPlane>();
                plane.SetPlane(bounded);
                planes[bounded.Id] = plane;
                if (planeAdded != null)
                    planeAdded(new ARPlaneAddedEventArgs(plane));
            }
        }
    }
}
