/*
 * Builds the cockpit interior for one car and moves its gauges. The constructor sets the needles'
 * tilt and creates the shift lamp. SetCar, which runs afterwards, gives each named part of the
 * cockpit model a material carrying textures from the car's model bundle and then places the lamp.
 * Update rotates the rpm and speed needles from the physics state each call.
 */
using UnityEngine;
using DB.Physic.Car;

namespace DB.Cars.Cockpit
{
    public class MustangGT500 : CockpitController
    {
        private Vector3 rotationAxis;
        private Quaternion baseRotation;
        private Transform ratioArrow;
        private Transform speedArrow;
        /// <summary>
        /// Update reuses this field for both needles, so after each call it holds the speed angle.
        /// </summary>
        private float angle;

        public MustangGT500(Car car) : base(car)
        {
            baseRotation = Quaternion.Euler(298.2f, 0, 0);
            // Carrying up through the 298.2-degree X tilt gives the axis the needles spin around
            // inside the tilted dial.
            rotationAxis = baseRotation * Vector3.up;
            shiftLamp = new SimpleLamp();
            shiftLamp.CreateGO();

        }

        public override void SetCar(BodyObject cockpitModel, CarPhysic phisics)
        {
            // The base setup runs first. The Finds below need children with exactly these names,
            // since a null from Find throws at .gameObject.
            base.SetCar(cockpitModel, phisics);

            LanteTra.BundleDescriptor cockpit = car.modelBundle;

            ratioArrow = cocpitTransform.Find("rpm_arrow");
            speedArrow = cocpitTransform.Find("speed_arrow");

            arrowMaterial = new Material(cockpit_illum_alpha);
            // Keys follow "car_" + model + suffix. For a model named X, this resolves to
            // "car_X_dashboard_arrows".
            arrowMaterial.SetTexture("_baseTexture", cockpit.GetObjectOrNull<Texture2D>("car_" + car.prefab.model + "_dashboard_arrows"));
            SetCockpitMaterial(arrowMaterial, new GameObject[] { cocpitTransform.Find("rpm_arrow").gameObject, cocpitTransform.Find("speed_arrow").gameObject });

            dashboardMaterial = new Material(cockpit_illum_opacue);
            dashboardMaterial.SetTexture("_baseTexture", cockpit.GetObjectOrNull<Texture2D>("car_" + car.prefab.model + "_dashboard"));
            SetCockpitMaterial(dashboardMaterial, new GameObject[] { cocpitTransform.Find("dashboard").gameObject });

            //Actually it is cockpit shader. But _paramTexture is specific for each car
            cocpitMaterial = new Material(cockpit_base_shader);
            cocpitMaterial.SetTexture("_baseTexture", cockpit.GetObjectOrNull<Texture2D>("car_" + car.prefab.model + "_cockpit_albedo"));
            cocpitMaterial.SetTexture("_paramTexture", cockpit.GetObjectOrNull<Texture2D>("car_" + car.prefab.model + "_cockpit_surface"));
            cocpitMaterial.SetTexture("_detailsTexture", cockpit.GetObjectOrNull<Texture2D>("car_" + car.prefab.model + "_cockpit_details"));
            SetCockpitMaterial(cocpitMaterial, new GameObject[] { cocpitTransform.Find("interior").gameObject });

            steerMaterial = new Material(cockpit_base_shader);
            steerMaterial.SetTexture("_baseTexture", cockpit.GetObjectOrNull<Texture2D>("car_" + car.prefab.model + "_steer_albedo"));
            steerMaterial.SetTexture("_paramTexture", cockpit.GetObjectOrNull<Texture2D>("car_" + car.prefab.model + "_steer_surface"));
            steerMaterial.SetTexture("_detailsTexture", cockpit.GetObjectOrNull<Texture2D>("car_" + car.prefab.model + "_steer_details"));
            SetCockpitMaterial(steerMaterial, new GameObject[] { cocpitTransform.Find("steer_wheel").gameObject, cocpitTransform.Find("black_rubber").gameObject });

            // The chrome material is fetched from the car rather than newly made, so the _Cube set
            // below alters that object wherever it is used.
            Material chrome = car.GetSharedMaterial(Car.SurfaceMaterialID.chrome_cockpit);
            chrome.SetTexture("_Cube", car.paint_Body._cubemap);
            SetCockpitMaterial(chrome, new GameObject[] { cocpitTransform.Find("chrome").gameObject, cocpitTransform.Find(" 1").gameObject });

            mirrorMaterial = new Material(cockpit_flatMirror);
            mirrorMaterial.SetTexture("_Cube", car.paint_Body._cubemap);
            SetCockpitMaterial(mirrorMaterial, new GameObject[] { cocpitTransform.Find("mirror").gameObject });

            shiftLamp.SetCar(cockpitModel, phisics);
            // The lamp is placed after it receives the car, using this cockpit's own offset and
            // tilt.
            shiftLamp.SetTransform(new Vector3(-0.194f, 0.8592f, 0.7414f), Quaternion.Euler(0, -1.4f, -90));
        }

        public override void Remove()
        {
            base.Remove();
        }

        public override void Update()
        {
            base.Update();

            // Dividing rpm by 8000 gives a fraction across the 216-degree sweep: 8000 rpm gives
            // 108 degrees and 12000 gives 216. No clamp is applied.
            float rpm = phisics.engine.currentRPM / 8000.0f;
            float spd = phisics.velocity.z / 66.66f;
            Vector3 axes = rotationAxis;

            angle = -108.0f + 216.0f * rpm;
            ratioArrow.localRotation = Quaternion.AngleAxis(angle, axes) * baseRotation;

            // A velocity.z of 33.33 is half of 66.66 and centres the speed needle at 0 degrees.
            // 66.66 reaches 135, and a negative z goes below -135.
            angle = -135.0f + 270.0f * spd;
            speedArrow.localRotation = Quaternion.AngleAxis(angle, axes) * baseRotation;

        }
    }
}
