/*
 * Prepares a car's cockpit materials from its asset bundle and turns the rev and speed needles
 * every frame. The needle tilt and spin axis come from field initializers, and the constructor
 * only creates the shift lamp. SetCar must precede Update, because it locates the needle
 * transforms Update writes and attaches and places the lamp. Remove also destroys the deflector
 * material, the single material field this class declares.
 */
using UnityEngine;

namespace DB.Cars.Cockpit
{
    public class Toyota_Celica : CockpitController
    {

        /// <summary>
        /// Spin axis set independently of baseRotation and normalized to unit length.
        /// </summary>
        private Vector3 rotationAxis = new Vector3(0.0f, 1f, -1.9f).normalized;
        /// <summary>
        /// Rest tilt of both needles, rebuilt under the spin every Update.
        /// </summary>
        private Quaternion baseRotation = Quaternion.Euler(288, 0, 0);

        private Transform ratioArrow;
        private Transform speedArrow;
        /// <summary>
        /// A field of this class, not the base, so this Remove frees it.
        /// </summary>
        private Material deflectors;

        /// <summary>
        /// Scratch angle shared by both needles; ends each Update holding the speed angle.
        /// </summary>
        private float angle;

        public Toyota_Celica(Car car) : base(car)
        {
            // Created up front; SetCar attaches and positions it.
            shiftLamp = new SimpleLamp();
            shiftLamp.CreateGO();
        }

        public override void SetCar(BodyObject cockpitModel, DB.Physic.Car.CarPhysic phisics)
        {
            // Comes before the cocpitTransform lookups below.
            base.SetCar(cockpitModel, phisics);

            LanteTra.BundleDescriptor b_desc = car.modelBundle;

            // A missing child makes Transform.Find return null, leaving nothing valid for Update
            // to rotate.
            ratioArrow = cocpitTransform.Find("rpm_arrow");
            speedArrow = cocpitTransform.Find("speed_arrow");

            // cockpit
            Texture cockpit_albedo = b_desc.GetObjectOrNull<Texture2D>("car_11_cockpit_albedo");
            Texture cockpit_surface = b_desc.GetObjectOrNull<Texture2D>("car_11_cockpit_surface");
            Texture cockpit_details = b_desc.GetObjectOrNull<Texture2D>("car_11_cockpit_details");
            // Every section makes a new Material from a shared shader and binds bundle textures;
            // SetCockpitMaterial takes one or more GameObjects.
            cocpitMaterial = new Material(CockpitController.cockpit_base_shader);
            cocpitMaterial.SetTexture("_baseTexture", cockpit_albedo);
            cocpitMaterial.SetTexture("_paramTexture", cockpit_surface);
            cocpitMaterial.SetTexture("_detailsTexture", cockpit_details);
            SetCockpitMaterial(cocpitMaterial, cocpitTransform.Find("Object007").gameObject);

            // steer
            Texture steer_albedo = b_desc.GetObjectOrNull<Texture2D>("car_11_steer_albedo");
            Texture steer_surface = b_desc.GetObjectOrNull<Texture2D>("car_11_steer_surface");
            Texture steer_details = b_desc.GetObjectOrNull<Texture2D>("car_11_steer_detail");
            steerMaterial = new Material(CockpitController.cockpit_base_shader);
            steerMaterial.SetTexture("_baseTexture", steer_albedo);
            steerMaterial.SetTexture("_paramTexture", steer_surface);
            steerMaterial.SetTexture("_detailsTexture", steer_details);
            SetCockpitMaterial(steerMaterial, cocpitTransform.Find("steer_wheel").gameObject);

            // dashboard
            Texture dashboard = b_desc.GetObjectOrNull<Texture2D>("car_11_cockpit_tablo");
            // The dial uses the opaque illuminated shader and the needles the alpha one, each with
            // only a base texture.
            dashboardMaterial = new Material(CockpitController.cockpit_illum_opacue);
            dashboardMaterial.SetTexture("_baseTexture", dashboard);
            SetCockpitMaterial(dashboardMaterial, cocpitTransform.Find("Object008").gameObject);

            // arrows
            Texture arrow_map = b_desc.GetObjectOrNull<Texture2D>("car_11_cockpit_arrow");
            arrowMaterial = new Material(CockpitController.cockpit_illum_alpha);
            arrowMaterial.SetTexture("_baseTexture", arrow_map);
            SetCockpitMaterial(arrowMaterial,
                cocpitTransform.Find("rpm_arrow").gameObject,
                cocpitTransform.Find("speed_arrow").gameObject
            );

            // deflectors
            Texture deflector_albedo = b_desc.GetObjectOrNull<Texture2D>("car_11_deflector_albedo");
            Texture deflector_surface = b_desc.GetObjectOrNull<Texture2D>("car_11_deflector_surface");
            Texture deflector_details = b_desc.GetObjectOrNull<Texture2D>("car_11_deflector_detail");
            deflectors = new Material(CockpitController.cockpit_base_shader);
            deflectors.SetTexture("_baseTexture", deflector_albedo);
            deflectors.SetTexture("_paramTexture", deflector_surface);
            deflectors.SetTexture("_detailsTexture", deflector_details);
            SetCockpitMaterial(deflectors, cocpitTransform.Find("Object004").gameObject);

            //mirrors
            mirrorMaterial = new Material(CockpitController.cockpit_flatMirror);
            // The mirrors reflect the body paint's cubemap instead of a bundle texture.
            mirrorMaterial.SetTexture("_Cube", car.paint_Body._cubemap);
            SetCockpitMaterial(mirrorMaterial, cocpitTransform.Find("mirrors").gameObject);

            //Shift light
            shiftLamp.SetCar(cockpitModel, phisics);
            shiftLamp.SetTransform(new Vector3(-0.191f, 0.742f, 0.889f), Quaternion.Euler(0f, -1f, -90f));
        }

        public override void Remove()
        {
            base.Remove();
            // Protects a Remove issued before SetCar created the material.
            if (deflectors != null)
                UnityEngine.Object.Destroy(deflectors);
        }

        public override void Update()
        {
            base.Update();

            // Both ratios go through the same unclamped map: ratio 0 gives -100°, 0.5 gives 0°, 1
            // gives +100°.
            float rpmRatio = phisics.engine.currentRPM / 8000;
            float speedRatio = phisics.velocity.z / 66.66f;

            angle = -100 + (200 * rpmRatio);
            // The axis stays in cockpit space for the local rotation, so the needles keep to their
            // gauge plane when the cockpit turns.
            ratioArrow.localRotation = Quaternion.AngleAxis(angle, rotationAxis) * baseRotation;

            // velocity.z 33.33 gives 0° and 66.66 gives +100°; a negative z takes the needle below
            // -100°.
            angle = -100 + (200 * speedRatio);
            speedArrow.localRotation = Quaternion.AngleAxis(angle, rotationAxis) * baseRotation;
        }

    }
}
