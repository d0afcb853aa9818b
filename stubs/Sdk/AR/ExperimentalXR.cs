// Stand-in for Unity's UnityEngine.Experimental.XR tracking types used by AR Foundation 1.0 (TrackableId, TrackableType, BoundedPlane, Pose).
using System;
using UnityEngine;

namespace UnityEngine.Experimental.XR
{
    public struct TrackableId : IEquatable<TrackableId>
    {
        private readonly ulong subId1;
        private readonly ulong subId2;

        public bool Equals(TrackableId other)
        {
            return subId1 == other.subId1 && subId2 == other.subId2;
        }

        public override bool Equals(object obj)
        {
            return obj is TrackableId && Equals((TrackableId)obj);
        }

        public override int GetHashCode()
        {
            return subId1.GetHashCode() ^ (subId2.GetHashCode() * 486187739);
        }

        public override string ToString()
        {
            return subId1.ToString("X16") + "-" + subId2.ToString("X16");
        }
    }

    [Flags]
    public enum TrackableType
    {
        None = 0,
        PlaneWithinPolygon = 1,
        PlaneWithinBounds = 2,
        PlaneWithinInfinity = 4,
        PlaneEstimated = 8,
        Planes = PlaneWithinPolygon | PlaneWithinBounds | PlaneWithinInfinity | PlaneEstimated,
        FeaturePoint = 16,
        All = Planes | FeaturePoint
    }

    /// <summary>A position and rotation in session space.</summary>
    public struct Pose
    {
        public Vector3 position;
        public Quaternion rotation;

        public Pose(Vector3 position, Quaternion rotation)
        {
            this.position = position;
            this.rotation = rotation;
        }

        public Vector3 up
        {
            get { return rotation * Vector3.up; }
        }
    }

    /// <summary>A detected plane: its pose (the centre), its size in its own x/z axes, and the infinite plane it lies in.</summary>
    public struct BoundedPlane
    {
        internal BoundedPlane(Pose pose, Vector2 size) : this()
        {
            Pose = pose;
            Size = size;
        }

        public TrackableId Id { get; private set; }
        public Pose Pose { get; private set; }
        public Vector2 Size { get; private set; }

        public Vector3 Center
        {
            get { return Pose.position; }
        }

        public Vector3 Normal
        {
            get { return Pose.up; }
        }

        public Plane Plane
        {
            get { return new Plane(Normal, Center); }
        }

        /// <summary>Whether a point of the plane lies within its bounds (the rectangle of Size around the centre).</summary>
        internal bool ContainsInBounds(Vector3 point)
        {
            Vector3 local = Quaternion.Inverse(Pose.rotation) * (point - Pose.position);
            return Mathf.Abs(local.x) <= Size.x * 0.5f && Mathf.Abs(local.z) <= Size.y * 0.5f;
        }
    }
}
