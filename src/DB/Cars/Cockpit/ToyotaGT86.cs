/*
 * Dresses a car's cockpit with materials made from its bundle textures and drives the rev counter
 * and speedometer needles each frame. The constructor sets the needle tilt and creates a shift
 * lamp. SetCar finds the needle transforms, assigns materials to named meshes and places the lamp,
 * so it has to run before Update. Remove destroys the deflector material, which only this class
 * declares.
 */
using UnityEngine;

namespace DB.Cars.Cockpit
{
    public class ToyotaGT86 : CockpitController
    {

        /// <summary>
        /// Needle spin axis, computed from baseRotation in the constructor.
        /// </summary>
        private Vector3 rotationAxis;
        /// <summary>
        /// Starting tilt for both needles; each frame's spin is composed onto it from scratch.
        /// </summary>
        private Quaternion baseRotation;

        private Transform ratioArrow;
        private Transform speedArrow;
        /// <summary>
        /// Held by this class rather than the base, so Remove below destroys it.
        /// </summary>
        private Material deflectors;

        /// <summary>
        /// One scratch angle for both needles; the speed value overwrites the rev value each frame.
        /// </summary>
        private float angle;

        public ToyotaGT86(Car car) : base(car)
        {
            baseRotation = Quaternion.Euler(282.7f, 0, 0);
            // With axis = tilt*up, AngleAxis(a, axis)*tilt equals tilt*AngleAxis(a, up), which
            // turns the needle about its own tilted up direction.
            rotationAxis = baseRotation * Vector3.up;

            // Only created here; attachment and placement happen in SetCar.
            shiftLamp = new SimpleLamp();
            shiftLamp.CreateGO();
        }

        public override void SetCar(BodyObject cockpitModel, DB.Physic.Car.CarPhysic phisics)
        {
            // The base call runs before every cocpitTransform lookup below.
            base.SetCar(cockpitModel, phisics);

            LanteTra.BundleDescriptor b_desc = car.modelBundle;

            // Transform.Find returns null if the model lacks a child of this name, and Update
            // would then fail on it.
            ratioArrow = cocpitTransform.Find("rpm_arrow");
            speedArrow = cocpitTransform.Find("speed_arrow");

            // cockpit
            Texture cockpit_albedo = b_desc.GetObjectOrNull<Texture2D>("car_4_cockpit_albedo");
            Texture cockpit_surface = b_desc.GetObjectOrNull<Texture2D>("car_4_cockpit_surface");
            Texture cockpit_details = b_desc.GetObjectOrNull<Texture2D>("car_4_cockpit_details");
            // New Material per section from a shared shader, fed the bundle's albedo, surface and
            // details textures; passing two meshes makes them share it.
            cocpitMaterial = new Material(CockpitController.cockpit_base_shader);
            cocpitMaterial.SetTexture("_baseTexture", cockpit_albedo);
            cocpitMaterial.SetTexture("_paramTexture", cockpit_surface);
            cocpitMaterial.SetTexture("_detailsTexture", cockpit_details);
            SetCockpitMaterial(cocpitMaterial,
                cocpitTransform.Find("interior").gameObject,
                cocpitTransform.Find("plastic").gameObject
            );

            // steer
            Texture steer_albedo = b_desc.GetObjectOrNull<Texture2D>("car_4_steer_albedo");
            Texture steer_surface = b_desc.GetObjectOrNull<Texture2D>("car_4_steer_surface");
            Texture steer_details = b_desc.GetObjectOrNull<Texture2D>("car_4_steer_details");
            steerMaterial = new Material(CockpitController.cockpit_base_shader);
            steerMaterial.SetTexture("_baseTexture", steer_albedo);
            steerMaterial.SetTexture("_paramTexture", steer_surface);
            steerMaterial.SetTexture("_detailsTexture", steer_details);
            SetCockpitMaterial(steerMaterial, cocpitTransform.Find("steer_wheel").gameObject);

            // dashboard
            Texture dashboard = b_desc.GetObjectOrNull<Texture2D>("car_4_dashboard");
            // Illuminated shaders with a base texture only: opaque for the dial, alpha for the
            // needles.
            dashboardMaterial = new Material(CockpitController.cockpit_illum_opacue);
            dashboardMaterial.SetTexture("_baseTexture", dashboard);
            SetCockpitMaterial(dashboardMaterial, cocpitTransform.Find("Object001").gameObject);

            // arrows
            Texture arrow_map = b_desc.GetObjectOrNull<Texture2D>("car_4_dashboard_arrows");
            arrowMaterial = new Material(CockpitController.cockpit_illum_alpha);
            arrowMaterial.SetTexture("_baseTexture", arrow_map);
            SetCockpitMaterial(arrowMaterial,
                cocpitTransform.Find("rpm_arrow").gameObject,
                cocpitTransform.Find("speed_arrow").gameObject
            );

            // deflectors
            Texture deflector_albedo = b_desc.GetObjectOrNull<Texture2D>("car_4_deflector_albedo");
            Texture deflector_surface = b_desc.GetObjectOrNull<Texture2D>("car_4_deflector_surface");
            Texture deflector_details = b_desc.GetObjectOrNull<Texture2D>("car_4_deflector_details");
            deflectors = new Material(CockpitController.cockpit_base_shader);
            deflectors.SetTexture("_baseTexture", deflector_albedo);
            deflectors.SetTexture("_paramTexture", deflector_surface);
            deflectors.SetTexture("_detailsTexture", deflector_details);
            SetCockpitMaterial(deflectors,
                cocpitTransform.Find("Object002").gameObject
            );

            // mirror
            mirrorMaterial = new Material(CockpitController.cockpit_flatMirror);
            // The reflection comes from the body paint's cubemap, not from a bundle texture.
            mirrorMaterial.SetTexture("_Cube", car.paint_Body._cubemap);
            SetCockpitMaterial(mirrorMaterial,
                cocpitTransform.Find("mirror").gameObject
            );

            //Shift light
            shiftLamp.SetCar(cockpitModel, phisics);
            shiftLamp.SetTransform(new Vector3(-0.196f, 0.729f, 0.58f), Quaternion.Euler(0f, -1.4f, -90f));
        }

        public override void Remove()
        {
            base.Remove();
            // The check covers Remove being called before SetCar made the material.
            if (deflectors != null)
                UnityEngine.Object.Destroy(deflectors);
        }

        public override void Update()
        {
            base.Update();

            // Neither ratio is clamped, so values above 1 carry the needles past full scale.
            float rpmRatio = phisics.engine.currentRPM / 8000;
            float speedRatio = phisics.velocity.z / 66.66f;

            Vector3 axis = rotationAxis;

            // Ratio 0 gives -108°, 0.5 gives 0° and 1 gives +108°.
            angle = -108 + (216 * rpmRatio);
            // Rebuilding localRotation from the rest pose every frame avoids drift.
            ratioArrow.localRotation = Quaternion.AngleAxis(angle, axis) * baseRotation;

            // velocity.z 33.33 gives 0° and 66.66 gives +135°; negative z sends the needle under
            // -135°.
            angle = -135 + (270 * speedRatio);
            speedArrow.localRotation = Quaternion.AngleAxis(angle, axis) * baseRotation;
        }

    }
}
