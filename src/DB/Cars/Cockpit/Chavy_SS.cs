/*
 * Prepares and animates a cockpit interior for one car. Construction sets the needles' resting
 * tilt and creates a shift lamp. SetCar, called afterwards, binds textured materials from the
 * car's model bundle to named parts of the cockpit model and places the lamp. Update reads engine
 * rpm and forward velocity to rotate the two gauge needles.
 */
using UnityEngine;
using DB.Physic.Car;

namespace DB.Cars.Cockpit
{
    public class Chavy_SS : CockpitController
    {
        private Vector3 rotationAxis;
        private Quaternion baseRotation;
        private Transform ratioArrow;
        private Transform speedArrow;
        /// <summary>
        /// Update overwrites this first for the rpm needle and then for the speed needle, so
        /// between calls it holds the speed angle.
        /// </summary>
        private float angle;

        public Chavy_SS(Car car) : base(car)
        {
            baseRotation = Quaternion.Euler(298.2f, 0, 0);
            // The tilt is 298.2 degrees about X. Rotating up by it gives the axis the needles
            // later spin around.
            rotationAxis = baseRotation * Vector3.up;
            shiftLamp = new SimpleLamp();
            shiftLamp.CreateGO();
        }

        public override void SetCar(BodyObject cockpitModel, CarPhysic phisics)
        {
            // The base setup runs first, and all lookups below go through cocpitTransform. A
            // missing child name makes Find return null and the .gameObject access throw.
            base.SetCar(cockpitModel, phisics);

            LanteTra.BundleDescriptor cockpit = car.modelBundle;

            ratioArrow = cocpitTransform.Find("rpm_arrow");
            speedArrow = cocpitTransform.Find("speed_arrow");

            arrowMaterial = new Material(cockpit_illum_alpha);
            arrowMaterial.SetTexture("_baseTexture", cockpit.GetObjectOrNull<Texture2D>("car_" + car.prefab.model + "_dashboard_arrows"));
            SetCockpitMaterial(arrowMaterial, new GameObject[] { cocpitTransform.Find("rpm_arrow").gameObject, cocpitTransform.Find("speed_arrow").gameObject });

            dashboardMaterial = new Material(cockpit_illum_opacue);
            // The texture key joins "car_", the model name and a suffix. For a model named X, this
            // asks for "car_X_dashboard".
            dashboardMaterial.SetTexture("_baseTexture", cockpit.GetObjectOrNull<Texture2D>("car_" + car.prefab.model + "_dashboard"));
            SetCockpitMaterial(dashboardMaterial, new GameObject[] { cocpitTransform.Find("dashboard").gameObject });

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

            // The chrome material is taken from the car instead of being created here, so the
            // _Cube assignment changes that shared object for every part using it.
            Material chrome = car.GetSharedMaterial(Car.SurfaceMaterialID.chrome_cockpit);
            chrome.SetTexture("_Cube", car.paint_Body._cubemap);
            SetCockpitMaterial(chrome, new GameObject[] { cocpitTransform.Find("chrome").gameObject, cocpitTransform.Find(" 1").gameObject });

            mirrorMaterial = new Material(cockpit_flatMirror);
            mirrorMaterial.SetTexture("_Cube", car.paint_Body._cubemap);
            SetCockpitMaterial(mirrorMaterial, new GameObject[] { cocpitTransform.Find("mirror").gameObject });

            shiftLamp.SetCar(cockpitModel, phisics);
            // The lamp is positioned after it receives the car. The offset and rotation fit this
            // cockpit's layout.
            shiftLamp.SetTransform(new Vector3(-0.173f, 0.800f, 0.625f), Quaternion.Euler(0, -1.4f, -90));
        }

        public override void Remove()
        {
            base.Remove();
        }

        public override void Update()
        {
            base.Update();

            // currentRPM / 8000 feeds a 216-degree sweep: 0 rpm gives -108, 4000 gives 0, 8000
            // gives 108. Higher rpm keeps turning past 108 because nothing clamps it.
            float rpm = phisics.engine.currentRPM / 8000.0f;
            float spd = phisics.velocity.z / 66.66f;
            Vector3 axes = rotationAxis;

            angle = -108.0f + 216.0f * rpm;
            ratioArrow.localRotation = Quaternion.AngleAxis(angle, axes) * baseRotation;

            // velocity.z / 66.66 spreads over 270 degrees. A z of 16.665 gives -135 + 67.5 = -67.5
            // degrees, and a negative z goes below -135.
            angle = -135.0f + 270.0f * spd;
            speedArrow.localRotation = Quaternion.AngleAxis(angle, axes) * baseRotation;

        }
    }

}
