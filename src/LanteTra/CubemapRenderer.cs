using System.Collections.Generic;
using UnityEngine;

using DB.Cars;

namespace LanteTra
{
    /// <summary>
    /// Renders the reflection texture of one or more cars: a camera placed at the attached cars'
    /// centre renders the layers of the layer mask into a render texture, which every attached
    /// car gets as its reflection (Car.SetReflection). Manual types render on Render(); the
    /// half-off types render each frame while enabled.
    /// </summary>
    public class CubemapRenderer
    {
        readonly CubemapUpdateType updateType;
        readonly List<Car> cars = new List<Car>(2);
        readonly GameObject cameraObject;
        readonly Camera camera;
        readonly RenderTexture texture;
        UpdatableObject updater;
        bool removed;

        public CubemapRenderer(CubemapUpdateType updateType)
        {
            this.updateType = updateType;
            int size = updateType == CubemapUpdateType.manualHD ? 512 : 128;
            texture = new RenderTexture(size, size, 16);
            texture.name = "CubemapRenderer." + updateType;
            texture.Create();

            cameraObject = new GameObject("CubemapRenderer");
            camera = cameraObject.AddComponent<Camera>();
            camera.fieldOfView = 90f;
            camera.nearClipPlane = 0.1f;
            camera.farClipPlane = 500f;
            camera.targetTexture = texture;
            camera.enabled = false;
        }

        public Texture reflection
        {
            get { return texture; }
        }

        public bool enabled
        {
            get { return updater != null; }
        }

        public void SetlayerMask(int layerMask)
        {
            camera.cullingMask = layerMask;
        }

        public void AttachToCar(Car car)
        {
            if (removed || car == null || cars.Contains(car))
            {
                return;
            }
            cars.Add(car);
            car.SetReflection(texture, true);
        }

        public void DetachCar(Car car)
        {
            cars.Remove(car);
        }

        /// <summary>
        /// Starts the per-frame refresh of the half-off types; manual types wait for Render.
        /// </summary>
        public void Enable()
        {
            if (removed || updater != null)
            {
                return;
            }
            if (updateType == CubemapUpdateType.UpperHalfOFF || updateType == CubemapUpdateType.BottomHalfOFF)
            {
                updater = new UpdatableObject(dt => Render());
                updater.Enable();
            }
            else
            {
                updater = new UpdatableObject(null);
            }
        }

        public void Disable()
        {
            if (updater != null)
            {
                updater.Disable();
                updater = null;
            }
        }

        public void Render()
        {
            if (removed)
            {
                return;
            }
            if (cars.Count > 0)
            {
                Vector3 centre = Vector3.zero;
                foreach (var car in cars)
                {
                    centre += car.massCenterTransform.position;
                }
                cameraObject.transform.position = centre / cars.Count;
            }
            camera.Render();
        }

        public void Remove()
        {
            if (removed)
            {
                return;
            }
            Disable();
            removed = true;
            cars.Clear();
            camera.targetTexture = null;
            texture.Release();
            Object.Destroy(cameraObject);
        }
    }
}
