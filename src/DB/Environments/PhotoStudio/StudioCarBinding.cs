/*
 * Binds one car to the photo studio. The car's mass-centre transform is parented under its own
 * holder object, and all placement (position, rotation, AR plane snapping) is applied to that
 * holder. Each Update steps the car, then cancels its horizontal travel and yaw so the physics
 * cannot move it off its spot. After any move, the cubemap reflection is rendered once and the
 * screen gizmo is reprojected. Remove releases the burnout effect, car, gizmo, cubemap and AR
 * subscription before destroying the holder.
 */
using DB.Cars;
using LanteTra;
using LanteTra.UI;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.XR.ARFoundation;
using Rect = LanteTra.UI.Rect;

namespace DB.Environments.PhotoStudio
{
    public class StudioCarBinding
    {
        public readonly Car car;
        public readonly GameObject carHolder;
        public readonly Transform holderTransform;

        private BurnoutHeating burnout;
        private CubemapRenderer cubemapRenderer;
        private bool needUpdateReflection;
        private Element gismoHolder;
        private Camera viewCamera;

        private ARPlane bindedARPlane;

        public StudioCarBinding(Car car)
        {
            this.car = car;
            carHolder = new GameObject("carHolder");
            holderTransform = carHolder.transform;
            
            // The car's mass-centre transform becomes a child of the holder, with its scale reset
            // to 1, so moving the holder moves the car.
            Transform carTransform = this.car.massCenterTransform;
            carTransform.parent = holderTransform;
            carTransform.localScale = Vector3.one;
        }

        public bool burnoutEnabled { get { return burnout != null; } }

        /// <summary>
        /// The burnout starts at full progress and ratio and follows the holder.
        /// </summary>
        public void CreateBurnout(StudioEnvironment environment)
        {
            burnout = new BurnoutHeating(car.physic, environment.world, environment, true);
            burnout.progress = 1;
            burnout.ratio = 1;
            burnout.SetParentTransform(holderTransform);
        }

        public void RemoveBurnout()
        {
            if (burnout != null)
            {
                burnout.Remove();
                burnout = null;
            }
        }

        /// <summary>
        /// Only the gizmo is shown or hidden; the car itself stays visible.
        /// </summary>
        public void SetActive(bool active)
        {
            if (active)
            {
                if (gismoHolder != null) gismoHolder.Show();
            }
            else
            {
                if (gismoHolder != null) gismoHolder.Hide();
            }
        }

        public Vector3 position
        {
            get { return holderTransform.position; }

            // Setting the position flags the reflection for one re-render and moves the gizmo at
            // once. The localPosition setter below behaves the same.
            set
            {
                holderTransform.position = value;
                needUpdateReflection = true;
                UpdateGismo();
            }
        }

        public Vector3 localPosition
        {
            get { return holderTransform.localPosition; }

            set
            {
                holderTransform.localPosition = value;
                needUpdateReflection = true;
                UpdateGismo();
            }
        }

        /// <summary>
        /// This is the world position of the mass centre, which SceneStudio projects to test
        /// whether a touch is near the car.
        /// </summary>
        public Vector3 centerPosition { get { return car.massCenterTransform.position; } }

        internal void Rotate(Vector3 vector3)
        {
            holderTransform.Rotate(vector3);
        }

        public void Update()
        {
            UpdatePhysic();
            UpdateEffect();
            UpdateGismo();
        }

        /// <summary>
        /// The car's vertical motion, pitch and roll are kept, so suspension movement still shows.
        /// X/Z position and velocity, yaw and yaw rate are zeroed after each step. rotationInv is
        /// recomputed so it stays the inverse of the new rotation.
        /// </summary>
        private void UpdatePhysic()
        {
            car.Update();

            /* Remove non moving engine */
            car.physic.position.x = 0;
            car.physic.position.z = 0;

            Vector3 velocity = car.physic.velocity;
            velocity.x = 0;
            velocity.z = 0;
            car.physic.velocity = velocity;

            Vector3 angle = car.physic.rotation.eulerAngles;
            angle.y = 0;
            Quaternion rotation = Quaternion.Euler(angle);

            car.physic.angularVelocity.y = 0;

            car.physic.rotation = rotation;
            car.physic.rotationInv = Quaternion.Inverse(rotation);
        }

        private void UpdateEffect()
        {
            if (burnout != null)
            {
                burnout.Update();
            }

            // The cubemap renders only after a move, and the flag is cleared afterwards, so a car
            // standing still costs no reflection renders.
            if (needUpdateReflection && cubemapRenderer != null)
            {
                cubemapRenderer.Render();
                needUpdateReflection = false;
            }
        }

        internal void Remove()
        {            
            RemoveBurnout();
            car.Remove();
            RemoveGismo();
            if (cubemapRenderer != null) cubemapRenderer.Remove();

            // The AR plane handler is detached so a plane update cannot reach a binding that has
            // been removed.
            if (bindedARPlane != null)
            {
                bindedARPlane.updated -= ARPlane_Updated;
            }
            // The holder was made by this binding: it goes with its car.
            UnityEngine.Object.Destroy(carHolder);
        }

        internal void CreateCubemapRenderer()
        {
            // The renderer is set to manual updates, with a layer mask holding only bit 11.
            // Setting the flag makes the first Update render the reflection once.
            cubemapRenderer = new CubemapRenderer(CubemapUpdateType.manualHD);
            needUpdateReflection = true;
            cubemapRenderer.SetlayerMask(1 << 11);

            cubemapRenderer.Enable();
            cubemapRenderer.AttachToCar(car);
        }

        public void CreateGismo(Camera targetCamera)
        {
            viewCamera = targetCamera;

            // The gizmo holder is a 2 px, input-transparent rect on the GUI root, centred under
            // the sprite. It starts hidden and is shown through SetActive or EnableGismo.
            gismoHolder = new Rect().
                Style("width:2px;height:2px;").
                IgnoreEvents(true).
                AppendToRoot().
                Hide();

            new TexturedRect().
                SetSprite(Atlas.Get("photoStudio")["gismo.carMove"], SpriteSetMode.textureAndSize). 
                Style("center:0px;middle:0px;").
                IgnoreEvents(true).
                SetOuter(true).
                AppendTo(gismoHolder);

            UpdateGismo();
        }        

        private void UpdateGismo()
        {
            if (gismoHolder != null && viewCamera != null)
            {
                var pos = viewCamera.WorldToScreenPoint(position);

                // Screen y is flipped into a top offset. For example, on a 1080 px screen, pos.y
                // 300 gives top 780.
                gismoHolder.top = new Unit(LanteTra.UI.GUI.screenHeight - pos.y);
                gismoHolder.left = new Unit(pos.x);
            }            
        }

        private void RemoveGismo()
        {
            if (gismoHolder != null)
            {
                gismoHolder.Remove();
            }
        }

        public void DisableGismo()
        {
            if(gismoHolder != null)
            {
                gismoHolder.Hide();
            }
        }

        public void EnableGismo()
        {
            if(gismoHolder != null)
            {
                gismoHolder.Show();
            }
        }

        internal void BindToARPlane(ARPlane bindedPlane)
        {
            bindedARPlane = bindedPlane;
            bindedARPlane.updated += ARPlane_Updated;
        }

        /// <summary>
        /// Each time the plane updates, the car is snapped to the closest point on it through the
        /// position setter, which also refreshes the reflection and gizmo. The car's ground level
        /// is set to the new height.
        /// </summary>
        private void ARPlane_Updated(ARPlane plane)
        {
            position = plane.boundedPlane.Plane.ClosestPointOnPlane(position);
            car.SetGroundLevel(position.y);
        }
    }
}
