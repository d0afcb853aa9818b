/*
 * Camera controllers for map-style and externally driven views. CityMap holds four fixed anchor
 * poses in a row. SetAncher picks one of them and precomputes offsets toward its neighbours. The
 * scrollOffset and interpolation setters then push the camera partway toward the previous anchor
 * (positive offset) or the next one (negative offset). Every change clears a dirty flag, so Update
 * recomputes the pose once and leaves the camera alone until the next change. Handled copies its
 * public position and rotation fields onto the camera each frame, and Map only runs the base
 * update.
 */
using System;
using LanteTra.UI;
using UnityEngine;

namespace DB.GUI.Cameras
{
    public class CityMap : CameraController
    {

        struct Anchor
        {
            public Vector3 position;
            public Quaternion rotation;

            public Anchor(Vector3 position, Quaternion rotation)
            {
                this.position = position;
                this.rotation = rotation;
            }
        }

        bool inited;

        /// <summary>
        /// Ordered by index, and SetAncher only pairs each anchor with its immediate neighbours; an
        /// index outside 0..3 throws.
        /// </summary>
        Anchor[] anchors;
        Anchor currentAnchor;


        Vector3 prewDirection;
        Vector3 nextDirection;
        Quaternion prewRotation;
        Quaternion nextRotation;
        Anchor prewAncher;
        Anchor nextAncher;

        public float _scrollOffset = 0;
        public float _interpolation = 0;

        public CityMap()
        {

            this.anchors = new Anchor[]{
                new Anchor(new Vector3(-0.64f, 17.73f,  22.19f), Quaternion.Euler(59f, 180f, 0f)),
                new Anchor(new Vector3(-59.74f, 19.3f,  22.8f), Quaternion.Euler(56.2f, 190f, 0f)),
                new Anchor(new Vector3(-146.1f, 17.1f,  32.3f), Quaternion.Euler(61.8f, 190f, 0f)),
                new Anchor(new Vector3(-245.9f, 19.7f,  26.3f), Quaternion.Euler(61.8f, 193.3f, 0f)),
            };

            SetAncher(0);
        }


        /// <summary>
        /// Neighbour data is assigned only when that neighbour exists, so at index 0 the
        /// previous-side fields, and at the last index the next-side fields, keep whatever an
        /// earlier call left. Directions are unit vectors scaled to 4 units, and the neighbour
        /// rotations go only 10% of the way from the current anchor's rotation.
        /// </summary>
        public void SetAncher (int index)
        {
            this.currentAnchor = anchors[index];

            if (index>0)
            {
                prewAncher = anchors[index - 1];
                prewDirection = (prewAncher.position - currentAnchor.position).normalized * 4f;
                prewRotation = Quaternion.Slerp(currentAnchor.rotation, prewAncher.rotation, 0.1f); 
            }
            
            if (index < anchors.Length - 1)
            {
                nextAncher = anchors[index + 1];
                nextDirection = (nextAncher.position - currentAnchor.position).normalized * 4f;
                nextRotation = Quaternion.Slerp(currentAnchor.rotation, nextAncher.rotation, 0.1f); 
            }

            // Resetting both offsets and the flag makes the next Update snap the camera exactly
            // onto the new anchor.
            _scrollOffset = 0;
            _interpolation = 0;
            inited = false;
        }

        public float scrollOffset
        {
            set {
                _scrollOffset = value;
                inited = false;
            }
        }

        public float interpolation
        {
            set
            {
                _interpolation = value;
                inited = false;
            }
        }

        public override void Update()
        {
            base.Update();

            // Cleared by SetAncher and by both setters; once set here, later frames keep whatever
            // pose was last written.
            if (inited)
                return;

            inited = true;

            Vector3 position = currentAnchor.position;
            Quaternion rotation = currentAnchor.rotation;

            // Example: offset 0.5 moves 2 units toward the previous anchor and slerps halfway to
            // prewRotation, which is about 5% of the way to that anchor's rotation. Interpolation
            // 1 then lands exactly on the previous anchor.
            if (_scrollOffset > 0) {
                position += prewDirection * _scrollOffset;
                rotation = Quaternion.Slerp(rotation, prewRotation, _scrollOffset);
                if (_interpolation!=0)
                {
                    position = Vector3.Lerp(position, prewAncher.position, _interpolation);
                    rotation = Quaternion.Slerp(rotation, prewAncher.rotation, _interpolation);
                }
            } else if (_scrollOffset < 0) {
                // The offset is negative here, so subtracting it moves along nextDirection, and
                // negating it gives a positive slerp factor.
                position -= nextDirection * _scrollOffset;
                rotation = Quaternion.Slerp(rotation, nextRotation, -_scrollOffset );
                if (_interpolation != 0)
                {
                    position = Vector3.Lerp(position, nextAncher.position, _interpolation);
                    rotation = Quaternion.Slerp(rotation, nextAncher.rotation, _interpolation);
                }
            }

            camera.position = position;
            camera.rotation = rotation;
        }
    }

    public class Handled : CameraController
    {
        public Handled (string owner)
        {
            this.owner = owner;
        }

        public string owner {get;set;}

        public Vector3 cameraPosition;
        public Quaternion cameraRotation;

        public override void Update()
        {
            base.Update();
            // Logs a metric tagged with the owner string before throwing, so an update after the
            // camera was removed is both reported and stopped.
            if (camera.removed)
            {
                Metrics.LogEvent("issue", new MetricEventParam("RemovedCameraUpdate", owner));
                throw new System.Exception("Update controller " + owner +  " with already removed camera");
            }
            camera.position = cameraPosition;
            camera.rotation = cameraRotation;
        }
    }

    public class Map : CameraController
    {
        public Map(DB.Physic.Car.CarPhysic carPhysic)
        {

        }

        public override void Update()
        {
            base.Update();
        }
    }
}
