using System;
using System.Collections.Generic;
using UnityEngine;
using DB.Physic.Car;

namespace DB.Cars.Cockpit
{
    /// <summary>
    /// Interior of a car seen from the driver's seat: gives the cockpit model its materials and
    /// moves gauges and the shift lamp from the physics. Each car model with a cockpit has a
    /// subclass (BMW_M3E30, Challenger, ...); CreateCockpit picks it.
    /// </summary>
    public class CockpitController
    {
        static Shader _baseShader;
        static Shader _illumAlpha;
        static Shader _illumOpacue;
        static Shader _flatMirror;

        public static Shader cockpit_base_shader { get { return _baseShader ?? (_baseShader = Shader.Find("cars/cockpit/base")); } }
        public static Shader cockpit_illum_alpha { get { return _illumAlpha ?? (_illumAlpha = Shader.Find("cars/cockpit/illum_alpha")); } }
        public static Shader cockpit_illum_opacue { get { return _illumOpacue ?? (_illumOpacue = Shader.Find("cars/cockpit/illum_opacue")); } }
        public static Shader cockpit_flatMirror { get { return _flatMirror ?? (_flatMirror = Shader.Find("cars/cockpit/flatMirror")); } }

        protected readonly Car car;
        protected CarPhysic phisics;
        protected BodyObject cockpitModel;
        protected Transform cocpitTransform;

        protected Material cocpitMaterial;
        protected Material steerMaterial;
        protected Material arrowMaterial;
        protected Material dashboardMaterial;
        protected Material mirrorMaterial;

        protected SimpleLamp shiftLamp;

        public CockpitController(Car car)
        {
            this.car = car;
        }

        /// <summary>
        /// Cockpit classes by car model id, for the models whose cockpit files name their id.
        /// </summary>
        static readonly Dictionary<int, Func<Car, CockpitController>> byModel = new Dictionary<int, Func<Car, CockpitController>>
        {
            { 1, c => new Nissan_240_SX(c) },
            { 4, c => new ToyotaGT86(c) },
            { 11, c => new Toyota_Celica(c) },
            { 13, c => new Mazda_Rx7(c) },
            { 14, c => new HundayGenesis(c) },
            { 15, c => new Honda_Integra(c) },
            { 21, c => new HondaS2000(c) },
            { 40, c => new Honda_NSX(c) },
            { 91, c => new BMW_M3E30(c) },
        };

        /// <summary>
        /// The cockpit of the car's model: by model id, else the subclass named like the model's
        /// asset ("challenger" gives Challenger), else (or for a model without parts) a plain
        /// cockpit without gauges.
        /// </summary>
        public static CockpitController CreateCockpit(Car car)
        {
            // A cockpit model without parts (a placeholder) has no gauges to drive.
            var model = car.modelCockpit;
            if (model == null || model.gameObject == null || model.gameObject.transform.childCount == 0)
                return new CockpitController(car);

            Func<Car, CockpitController> create;
            if (byModel.TryGetValue(car.prefab.model, out create))
                return create(car);

            string asset = Simplify(car.prefab.assetPath);
            if (asset.Length != 0)
            {
                foreach (var type in typeof(CockpitController).Assembly.GetTypes())
                {
                    if (type.IsSubclassOf(typeof(CockpitController)) && !type.IsAbstract
                        && type.Namespace == typeof(CockpitController).Namespace
                        && Simplify(type.Name) == asset)
                    {
                        return (CockpitController)Activator.CreateInstance(type, car);
                    }
                }
            }
            return new CockpitController(car);
        }

        static string Simplify(string name)
        {
            if (string.IsNullOrEmpty(name))
                return string.Empty;
            int slash = name.LastIndexOf('/');
            if (slash >= 0)
                name = name.Substring(slash + 1);
            var builder = new System.Text.StringBuilder(name.Length);
            foreach (char ch in name)
                if (char.IsLetterOrDigit(ch))
                    builder.Append(char.ToLowerInvariant(ch));
            return builder.ToString();
        }

        public virtual void SetCar(BodyObject cockpitModel, CarPhysic phisics)
        {
            this.cockpitModel = cockpitModel;
            this.phisics = phisics;
            if (cockpitModel != null && cockpitModel.gameObject != null)
                cocpitTransform = cockpitModel.gameObject.transform;
        }

        /// <summary>
        /// Gives the material to the renderers of the objects (null objects are skipped).
        /// </summary>
        protected void SetCockpitMaterial(Material material, params GameObject[] objects)
        {
            if (objects == null)
                return;
            foreach (var go in objects)
            {
                if (go == null)
                    continue;
                var renderer = go.GetComponent<Renderer>();
                if (renderer != null)
                    renderer.sharedMaterial = material;
            }
        }

        public void SetReflection(Texture cubemap)
        {
            if (mirrorMaterial != null)
                mirrorMaterial.SetTexture("_Cube", cubemap);
        }

        public virtual void Update()
        {
            if (shiftLamp != null)
                shiftLamp.Update();
        }

        public virtual void Remove()
        {
            if (shiftLamp != null)
                shiftLamp.Remove();

            DestroyMaterial(ref cocpitMaterial);
            DestroyMaterial(ref steerMaterial);
            DestroyMaterial(ref arrowMaterial);
            DestroyMaterial(ref dashboardMaterial);
            DestroyMaterial(ref mirrorMaterial);

            phisics = null;
            cocpitTransform = null;
        }

        static void DestroyMaterial(ref Material material)
        {
            if (material != null)
                UnityEngine.Object.Destroy(material);
            material = null;
        }
    }
}
