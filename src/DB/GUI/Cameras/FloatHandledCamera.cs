/*
 * Makes a camera drift gently around an anchor set by SetAnchor, applying a random, spring-damped
 * offset to both position and rotation while the field of view wanders slowly; Update must run
 * every frame for the motion to continue.
 */
using System;
using LanteTra.UI;
using UnityEngine;

namespace DB.GUI.Cameras
{
    public class FloatHandledCamera : CameraController
    {
        Vector3 cameraAnchorPosition;
        Quaternion cameraAnchorRotation;

        Vector3 cameraOffset;
        Vector3 offsetVelocity;

        float veloUpdateDelay;

        float fovTarget;
        float fovCurrent;

        float fovUpdateDelay;

        protected float floatingMagnetude;

        public FloatHandledCamera() : base()
        {
            fovTarget = 60;
            fovCurrent = 60;
            fovUpdateDelay = 0.5f;

            floatingMagnetude = 1;
        }

        public void SetAnchor(Vector3 position, Quaternion rotation)
        {
            cameraAnchorPosition = position;
            cameraAnchorRotation = rotation;
        }

        public override void Update()
        {
            base.Update();

            veloUpdateDelay -= Time.deltaTime;

            fovUpdateDelay -= Time.deltaTime;

            if (veloUpdateDelay < 0)
            {
                // Every 0.3 s the velocity gets a random kick, a pull back toward zero offset and
                // 1% damping.
                offsetVelocity += UnityEngine.Random.insideUnitSphere * 0.3f + (-cameraOffset * 0.5f) - offsetVelocity * 0.01f;
                veloUpdateDelay = 0.3f;
            }

            if (fovUpdateDelay < 0)
            {
                // Integer Random.Range excludes its upper bound, so the target is 57 to 62
                // degrees.
                fovTarget = UnityEngine.Random.Range(57, 63);

                fovUpdateDelay = UnityEngine.Random.value + UnityEngine.Random.value + UnityEngine.Random.value + UnityEngine.Random.value;
                // This is the sum of four uniform values times 2, plus 0.7, so the next change
                // comes after 0.7 to 8.7 s, most often near 4.7 s.
                fovUpdateDelay = 8 * fovUpdateDelay * 0.25f + 0.7f;
            }

            cameraOffset += offsetVelocity * Time.deltaTime * 0.03f;

            camera.focusDistance = 1.5f;

            camera.position = cameraAnchorPosition + cameraOffset * floatingMagnetude;
            camera.rotation = cameraAnchorRotation * Quaternion.Euler(cameraOffset * 5f * floatingMagnetude);

            // Each frame closes a ninth of the gap: from 60 toward 57 the value becomes 59.67.
            fovCurrent = (fovCurrent * 8 + fovTarget) / 9f;
            this.fov = fovCurrent;
        }
    }
}
