/*
 * Idle camera for profile selection that hops between four preset poses. Update alternates between
 * waiting and a 0.6-second eased move to a randomly chosen pose. It passes each intermediate pose
 * to SetAnchor before the base update runs, and on arrival copies the pose's magnitude into
 * floatingMagnetude.
 */
using System;
using LanteTra.Math;
using LanteTra.UI;
using LanteTra.UI.Components;
using UnityEngine;

namespace DB.GUI.Cameras
{
    public class ProfileSelect : FloatHandledCamera
    {

        private enum Routine
        {
            interpolate, idle
        }

        private struct CameraData
        {
            public Vector3 position;
            public Quaternion rotation;
            public float magnitude;

            public CameraData(Vector3 position, Quaternion rotation, float aplitude)
            {
                this.position = position;
                this.rotation = rotation;
                this.magnitude = aplitude;
            }
        }

        private Routine currentRoutine;
        CameraData[] cameraData;

        CameraData from;
        CameraData target;
        private int currentIndex;
        float routineProgress;
        /// <summary>
        /// Starts at 0, so the first Update already leaves idle and begins a move.
        /// </summary>
        float idleTime;

        private const float travelTime = .6f;

        public ProfileSelect()
        {
            this.cameraData= new CameraData[]{
                new CameraData(new Vector3(3.95f, 0.96f, -1.39f), Quaternion.Euler(7f, -73.9f, -2.53f), 1.0f),
                new CameraData(new Vector3(4.28f, 1.86f, 0.9f), Quaternion.Euler(15.15f, -95.025f, 8.31f), 1.0f),
                new CameraData(new Vector3(2.39f, 0.91f, -2.99f), Quaternion.Euler(12.951f, -52.108f, -10.437f), 1.0f),
                new CameraData(new Vector3(3.27f, 0.95f, 2.84f), Quaternion.Euler(13.533f, -123.48f, 6.25f), 1.0f)
            };

            this.currentIndex = 0;
            this.currentRoutine = Routine.idle;
            this.from = cameraData[currentIndex];
            SetAnchor(this.from.position, this.from.rotation);
        }

        public override void Update()
        {
            routineProgress += Time.deltaTime;
            switch (currentRoutine)
            {
                case Routine.idle:
                    // routineProgress is not reset on arrival, so the idle wait counts from the
                    // start of the move: with idleTime 4 the camera rests for about 3.4 seconds.
                    if (routineProgress >= this.idleTime)
                    {
                        routineProgress = 0;
                        currentRoutine = Routine.interpolate;
                        this.from = cameraData[currentIndex];
                        // The random pick may equal the current index, in which case the move
                        // stays in place.
                        this.currentIndex = UnityEngine.Random.Range(0, this.cameraData.Length);
                        this.target = cameraData[currentIndex];
                    }
                    break;
                case Routine.interpolate:
                    float progress = this.routineProgress / travelTime;
                    if (progress >= 1)
                    {
                        this.currentRoutine = Routine.idle;
                        progress = 1;
                        floatingMagnetude = target.magnitude;
                        SetAnchor(target.position, target.rotation);
                        // The integer overload excludes the upper bound, so this yields 4 or 5.
                        idleTime = UnityEngine.Random.Range(4, 6);
                    }
                    else
                    {
                        // The eased factor comes from Interpolation.HermiteCubicSimple applied to
                        // the linear progress; for example, 0.3 seconds into a move the progress
                        // is 0.5.
                        float sugmoid = Interpolation.HermiteCubicSimple(0f, 0f, progress);
                        SetAnchor(Vector3.Lerp(from.position, target.position, sugmoid), Quaternion.Slerp(from.rotation, target.rotation, sugmoid));
                    }
                    break;
            }
            base.Update();
        }
    }
}
