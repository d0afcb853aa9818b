/*
 * Owns one instantiated body part of a car. LoadAsset looks up a named prefab in the car's model
 * bundle and instantiates it, replacing any earlier instance. It then walks the whole hierarchy to
 * set up renderers (light probes, car layer, paint/glass or surface-specific materials, cubemap,
 * ground level), registers dummy objects and lights with the car, appends the part to the car and
 * fires onReady. Hide and Show toggle the instance, Remove destroys it once, and ReleaseBody hands
 * it to the caller. AddToBackeCollection feeds car-layer mesh renderers into a shadow-bake
 * collection.
 */
using System;
using System.Linq;
using UnityEngine;

namespace DB.Cars
{
    public class BodyObject
    {

        public GameObject gameObject;
        public Paint paint;
        /// <summary>
        /// Not set by the constructor; it must be assigned before LoadAsset if any part is marked
        /// as glass.
        /// </summary>
        public Paint glass;

        /// <summary>
        /// Source of the model bundle, light-probe anchor and ground level, and the target for
        /// part, light and dummy registration.
        /// </summary>
        Car car;
        public Action onReady;

        public BodyObject(Car car, Paint paint)
        {
            this.car = car;
            this.paint = paint;
        }

        public void SetMaterialLike(Paint source)
        {
        }

        public void LoadAsset(string name)
        {

            GameObject template = car.modelBundle.GetObjectOrNull<GameObject>(name);

            // A missing asset only logs a warning. Any existing instance is kept and onReady is
            // not raised.
            if (template == null)
            {
                LanteTra.Develop.DevTools.Report("Asset " + car.prefab.assetPath + ":" + name + " is null", " ", LanteTra.Develop.ReportLevel.warning);
                return;
            }

            GameObject obj = UnityEngine.Object.Instantiate(template) as GameObject;

            // The new copy is made before the old one is destroyed; Unity's Destroy takes effect
            // at the end of the frame.
            if (gameObject != null)
                UnityEngine.Object.Destroy(gameObject);

            gameObject = obj;
            PrepareLoadedObject(gameObject);
            car.AppendPart(gameObject);

            if (onReady != null)
                onReady();

        }

        /// <summary>
        /// Once set, Remove does nothing more. LoadAsset does not check this flag.
        /// </summary>
        public bool removed { get; private set; }

        /// <summary>
        /// Releases GameObject
        /// </summary>
        public void Remove()
        {
            if (removed)
                return; //already removed

            if (gameObject != null)
                UnityEngine.Object.Destroy(gameObject);

            removed = true;
        }

        public void Hide()
        {
            // Unity's implicit bool is also false for a destroyed object, so the call is skipped
            // then.
            if (gameObject) gameObject.SetActive(false);
        }

        public void Show()
        {
            if (gameObject) gameObject.SetActive(true);
        }

        /// <summary>
        /// Releases body, no longer control it
        /// </summary>
        public UnityEngine.GameObject ReleaseBody()
        {
            // The caller now owns the object; a later Remove will not destroy it.
            GameObject obj = gameObject;
            gameObject = null;
            return obj;
        }

        /// <summary>
        /// Inject mesh
        /// </summary>
        void PrepareLoadedObject(GameObject target)
        {
            // Prepares this object and then recurses into each child, so the entire hierarchy is
            // processed depth-first.
            PrepareRenderers(target);
            CheckDummies(target);
            PrepareLights(target);
            foreach (Transform tr in target.transform)
            {
                GameObject childTarget = tr.gameObject;
                PrepareLoadedObject(childTarget);
            }
        }

        void PrepareRenderers(GameObject target)
        {
            Renderer r = target.GetComponent<Renderer>();

            if (r != null)
            {
                r.lightProbeUsage = UnityEngine.Rendering.LightProbeUsage.BlendProbes;
                r.probeAnchor = car.lightProbeAnchor;
                // Objects on the default layer move to layer 14, the car layer that the bake
                // collection later filters on.
                if (target.layer == 0) target.layer = 14;
                SurfaceParams sp = target.GetComponent<SurfaceParams>();
                if (sp != null)
                {
                    switch (sp.materialType)
                    {
                        case SurfaceParams.MaterialType.car_paint:
                            // Assigning the shared paint material makes every painted part use one
                            // material, so changes to paint.material show on all of them.
                            r.sharedMaterial = paint.material;
                            break;
                        case SurfaceParams.MaterialType.car_glass:
                            r.sharedMaterial = glass.material;
                            break;
                        default:
                            SurfaceParams.ApplaySharedMaterial(r, car, sp.materialType);
                            break;

                    }


                    // The SurfaceParams marker is removed once its material is applied.
                    UnityEngine.Object.Destroy(sp);

                }
                else if (target.CompareTag("cube"))
                {
                    // The cubemap tag is only honoured for renderers without SurfaceParams.
                    if (r.sharedMaterial != null)
                        r.sharedMaterial.SetTexture("_Cube", paint._cubemap);
                }

                Material mat = r.sharedMaterial;
                if (mat != null)
                {
                    var shader = mat.shader;
                    // Looks the shader up again by name when the loaded one is reported
                    // unsupported.
                    if (!shader.isSupported)
                        mat.shader = Shader.Find(shader.name);

                    if (mat.HasProperty("_GroundLevel"))
                    {
                        // Renderer.material gives this renderer its own material copy, so the
                        // ground level is set per part and kept current by the handler on the
                        // car's ground-level event.
                        var materialCopy = r.material;
                        materialCopy.SetFloat("_GroundLevel", car.groundLevel);

                        car.onGroundLevelChanged += (float level) =>
                        {
                            materialCopy.SetFloat("_GroundLevel", level);
                        };
                    }
                }

            }
        }

        void PrepareLights(GameObject target)
        {
            var lights = target.GetComponents<FlareControllerStatic>();
            if (lights != null)
            {

                foreach (var i in lights)
                {
                    // Each flare on the object is set to dynamic position and registered with the
                    // car.
                    i.dinamycPosition = true;
                    car.RegisterLight(i);
                }

            }
        }

        void CheckDummies(GameObject target)
        {
            if (target.CompareTag("dummy"))
                car.RegisterDummy(target);
        }

        #region  Backe shadow-collection
        public void AddToBackeCollection(CarBackeMeshCollection collection)
        {
            if (gameObject == null)
                return;

            var transform = gameObject.transform;
            AddTobakeColelction_Process(collection, transform);
        }

        void AddTobakeColelction_Process(CarBackeMeshCollection collection, UnityEngine.Transform trans)
        {
            var gameobject = trans.gameObject;
            // A tag containing "effect" skips this object and all of its children.
            if (gameobject.tag.Contains("effect"))
                return;

            if (gameobject.layer == 14)
            {//If in car layer
                var renderer = gameobject.GetComponent<MeshRenderer>();
                if (renderer != null)
                    collection.ProcessRenderer(renderer);
            }

            foreach (UnityEngine.Transform t in trans)
                AddTobakeColelction_Process(collection, t);
        }
        #endregion

    }
}
