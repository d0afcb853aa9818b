/*
 * Orbit camera for the garage that circles a point near the car and is steered by finger drags.
 * AppendGUIController turns horizontal drag into rotation velocity and vertical drag into zoom
 * velocity, both stored in angularVel. Each Update integrates those velocities under drag until
 * they reach zero, clamps zoom to 0..1, and places the camera from rotationAngle and zoom.
 * SetPositionData sets angle and zoom directly, but any leftover drag velocity keeps acting
 * afterwards.
 */
using System;
using UnityEngine;
using LanteTra.UI;
using DB;
using DB.Cars;
using LanteTra.Math;

namespace DB.GUI.Cameras
{
    public class Garage : CameraController
    {
        // ========== DYNAMICS ==========
        private LanteTra.Environment environmant;

        // other data
        private bool needUpdate;
        // camera data
        private float rotationAngle;
        /// <summary>
        /// Kept in 0..1. Zoom is the parameter passed to Interpolation.BezierQuadratic over these
        /// three control points: the x components give horizontal distance from the target and the
        /// y components give height.
        /// </summary>
        private float zoom;
        private static Vector2 cpP0 = new Vector2(2.7f, 0f);
        private static Vector2 cpP1 = new Vector2(3.8f, 0.5f);
        private static Vector2 cpP2 = new Vector2(4f, 2.3f);
        public float carBaseLength;

        // communication
        public Vector3 basePosition;

        // =========== Drag =============
        Vector2 angularVel;

        /// <summary>
        /// Rotation drag grows with speed; its magnitude is 0.8 + 0.8 * |velocity| in radians per
        /// second squared.
        /// </summary>
        private const float dragRotationMin = 0.8f;
        private const float dragRotationKoef = 0.8f;

        /// <summary>
        /// maxRotationAccel bounds the raw drag-derived rotation speed in the touch handler, and
        /// maxRotationVel bounds the smoothed speed.
        /// </summary>
        private const float maxRotationVel = 4.6f;
        private const float maxRotationAccel = 50f;
        private const float dragZoomMin = 0.05f;
        private const float dragZoomKoef = 0.08f;
        private const float maxZoomVel = 0.7f;
        private const float maxZoomAccel = 0.3f;

        public Garage(LanteTra.Environment environmant)
        {
            this.environmant = environmant;
            this.carBaseLength = 1.2f;
            this.basePosition = new Vector3(0.0f, 0.6f, 0);
            zoom = maxZoomAccel;
            angularVel = Vector2.zero;

            rotationAngle = -0.8f;
        }

        public void SetPositionData(float rotation, float zoom)
        {
            rotationAngle = rotation;
            this.zoom = zoom;
        }

        public override void Update()
        {
            base.Update();

            needUpdate = true;

            if (needUpdate)
            {
                Vector3 target = this.basePosition;
                Vector3 result = Vector3.zero;
                float dt = Time.deltaTime;
                // update rotation
                if (angularVel.x != 0)
                {
                    float dragAccel = dragRotationMin + Mathf.Abs(angularVel.x) * dragRotationKoef;
                    if (angularVel.x > 0)
                    {
                        dragAccel = -dragAccel;
                    }
                    // Constant-deceleration step: angle += v*dt + a*dt²/2. Example with v = 2 and
                    // dt = 0.02: a = -(0.8 + 1.6) = -2.4, the angle grows by 0.04 - 0.00048, and v
                    // falls to 1.952. The angle is then wrapped back into 0..2π.
                    rotationAngle += angularVel.x * dt + dragAccel * (dt * dt) * 0.5f;
                    if (rotationAngle > Mathf.PI * 2)
                    {
                        rotationAngle -= Mathf.PI * 2;
                    }
                    if (rotationAngle < 0)
                    {
                        rotationAngle += Mathf.PI * 2;
                    }
                    angularVel.x += dragAccel * dt;
                    // zero collision processing
                    if (angularVel.x * dragAccel > 0)
                    {
                        // Drag always opposes velocity, so matching signs mean this step crossed
                        // zero; stopping here keeps drag from spinning the camera backwards.
                        angularVel.x = 0;
                    }
                }

                // Zoom velocity is added per frame as is, while its drag of 0.05 + 0.08 *
                // |velocity| is scaled by frame time. Each branch clamps at zero, so the decay
                // cannot flip direction.
                zoom += angularVel.y;
                if (angularVel.y > 0)
                {
                    angularVel.y -= (dragZoomMin + angularVel.y * dragZoomKoef) * Time.deltaTime;
                    if (angularVel.y < 0)
                    {
                        angularVel.y = 0;
                    }
                }
                else if (angularVel.y < 0)
                {
                    angularVel.y += (dragZoomMin - angularVel.y * dragZoomKoef) * Time.deltaTime;
                    if (angularVel.y > 0)
                    {
                        angularVel.y = 0;
                    }
                }

                if (zoom < 0)
                {
                    zoom = 0;
                }

                if (zoom > 1)
                {
                    zoom = 1;
                }

                // calculate position
                float horCos = (float)Math.Cos(rotationAngle);
                float horSin = (float)Math.Sin(rotationAngle);
                // The orbit centre itself moves on an ellipse around basePosition, with semi-axes
                // of carBaseLength along z and half that along x, so the camera's pivot shifts
                // with the angle.
                target += Vector3.forward * (horCos * carBaseLength) + Vector3.right * (horSin * carBaseLength * 0.5f);

                // calculate camera
                Vector3 normal = new Vector3((float)Math.Sin(rotationAngle), 0, (float)Math.Cos(rotationAngle));
                result = target + normal * Interpolation.BezierQuadratic(cpP0.x, cpP1.x, cpP2.x, zoom) + Vector3.up * Interpolation.BezierQuadratic(cpP0.y, cpP1.y, cpP2.y, zoom);
                // Focus distance follows the camera-to-pivot distance, and the rotation faces the
                // pivot.
                camera.focusDistance = (result - target).magnitude;

                _camera.position = result;
                _camera.rotation = Quaternion.LookRotation(target - result);

                needUpdate = false;
            }
        }

        public void AppendGUIController(LanteTra.UI.Element target)
        {
            // Each finger-down registers a fresh update handler on that touch's state. Touches
            // whose source element is under an inherited obstruction are ignored.
            target.OnFingerDown((LanteTra.UI.Element s, LanteTra.UI.Event e) =>
            {

                LanteTra.UI.FingerTouchState fts = e.addParams as LanteTra.UI.FingerTouchState;
                if (e.sourceElement.inheritedObstruction)
                {
                    return;
                }
                fts.onUpdate += (LanteTra.UI.FingerTouchState f) =>
                {
                    // Deltas are divided by screen height so drag speed does not depend on
                    // resolution. Example: a 54-pixel horizontal move on a 1080-high screen gives
                    // horV = 1.0; from rest, the 0.55 smoothing sets angularVel.x to 0.55, well
                    // under the 4.6 cap.
                    float horV = f.deltaPosition.x / LanteTra.UI.GUI.screenHeight * 20f;
                    float verV = f.deltaPosition.y / LanteTra.UI.GUI.screenHeight * 1f;
                    if (horV > Garage.maxRotationAccel)
                        horV = Garage.maxRotationAccel;
                    if (horV < -Garage.maxRotationAccel)
                        horV = -Garage.maxRotationAccel;
                    angularVel.x = angularVel.x + (horV - angularVel.x) * 0.55f;
                    angularVel.y = angularVel.y + (verV - angularVel.y) * 0.55f;

                    if (angularVel.x > Garage.maxRotationVel)
                    {
                        angularVel.x = Garage.maxRotationVel;
                    }
                    else
                    {
                        if (angularVel.x < -Garage.maxRotationVel)
                        {
                            angularVel.x = -Garage.maxRotationVel;
                        }
                    }

                    if (angularVel.y > Garage.maxZoomVel)
                    {
                        angularVel.y = Garage.maxZoomVel;
                    }
                    else
                    {
                        if (angularVel.y < -Garage.maxZoomVel)
                        {
                            angularVel.y = -Garage.maxZoomVel;
                        }
                    }
                };
            });
        }
    }
}
