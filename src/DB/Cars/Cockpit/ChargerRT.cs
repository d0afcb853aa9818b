/*
 * Sets up and drives a cockpit interior whose textures come from fixed keys rather than the car's
 * model name. The constructor prepares the needle tilt and the shift lamp. SetCar attaches
 * materials to named parts of the cockpit model and positions the lamp. Update then turns the rpm
 * and speed needles each call from the engine and velocity data.
 */
using UnityEngine;
using DB.Physic.Car;

namespace DB.Cars.Cockpit
{
    public class ChargerRT : CockpitController
    {
        private Vector3 rotationAxis;
        private Quaternion baseRotation;
        private Transform ratioArrow;
        private Transform speedArrow;
        /// <summary>
        /// This is a scratch value that Update writes for both needles. After Update it holds only
        /// the speed angle.
        /// </summary>
        private float angle;


        public ChargerRT(Car car) : base(car)
        {
            // rotationAxis is Vector3.up carried through the same 298.2-degree X tilt, so the
            // needles turn within the tilted dial plane.
            baseRotation = Quaternion.Euler(298.2f, 0, 0);
            rotationAxis = baseRotation * Vector3.up;
            shiftLamp = new SimpleLamp();
            shiftLamp.CreateGO();

        }

        public override void SetCar(BodyObject cockpitModel, CarPhysic phisics)
        {
            // Every Find below depends on the cockpit model having these exact child names. A null
            // result from Find fails at .gameObject.
            base.SetCar(cockpitModel, phisics);

            LanteTra.BundleDescriptor cockpit = car.modelBundle;

            ratioArrow = cocpitTransform.Find("rpm_arrow");
            speedArrow = cocpitTransform.Find("speed_arrow");

            arrowMaterial = new Material(cockpit_illum_alpha);
            // These texture keys are fixed "car_D_" strings, so this cockpit loads the same
            // textures whatever car.prefab.model holds.
            arrowMaterial.SetTexture("_baseTexture", cockpit.GetObjectOrNull<Texture2D>("car_D_dashboard_arrows"));
            SetCockpitMaterial(arrowMaterial, new GameObject[] { cocpitTransform.Find("rpm_arrow").gameObject, cocpitTransform.Find("speed_arrow").gameObject });

            dashboardMaterial = new Material(cockpit_illum_opacue);
            dashboardMaterial.SetTexture("_baseTexture", cockpit.GetObjectOrNull<Texture2D>("car_D_dashboard"));
            SetCockpitMaterial(dashboardMaterial, new GameObject[] { cocpitTransform.Find("dashboard").gameObject });

            cocpitMaterial = new Material(cockpit_base_shader);
            cocpitMaterial.SetTexture("_baseTexture", cockpit.GetObjectOrNull<Texture2D>("car_D_cockpit_albedo"));
            cocpitMaterial.SetTexture("_paramTexture", cockpit.GetObjectOrNull<Texture2D>("car_D_cockpit_surface"));
            cocpitMaterial.SetTexture("_detailsTexture", cockpit.GetObjectOrNull<Texture2D>("car_D_cockpit_details"));
            SetCockpitMaterial(cocpitMaterial, new GameObject[] { cocpitTransform.Find("interior").gameObject });

            steerMaterial = new Material(cockpit_base_shader);
            steerMaterial.SetTexture("_baseTexture", cockpit.GetObjectOrNull<Texture2D>("car_D_steer_albedo"));
            steerMaterial.SetTexture("_paramTexture", cockpit.GetObjectOrNull<Texture2D>("car_D_steer_surface"));
            steerMaterial.SetTexture("_detailsTexture", cockpit.GetObjectOrNull<Texture2D>("car_D_steer_details"));
            SetCockpitMaterial(steerMaterial, new GameObject[] { cocpitTransform.Find("steer_wheel").gameObject, cocpitTransform.Find("black_rubber").gameObject });

            Material chrome = car.GetSharedMaterial(Car.SurfaceMaterialID.chrome_cockpit);
            chrome.SetTexture("_Cube", car.paint_Body._cubemap);
            // The chrome material is the car's own object, not a new one, so assigning _Cube above
            // affects every user of that object. It is applied here to "chrome" and " 1".
            SetCockpitMaterial(chrome, new GameObject[] { cocpitTransform.Find("chrome").gameObject, cocpitTransform.Find(" 1").gameObject });

            mirrorMaterial = new Material(cockpit_flatMirror);
            mirrorMaterial.SetTexture("_Cube", car.paint_Body._cubemap);
            SetCockpitMaterial(mirrorMaterial, new GameObject[] { cocpitTransform.Find("mirror").gameObject });


            shiftLamp.SetCar(cockpitModel, phisics);
            // The lamp is positioned after its own SetCar, using an offset and tilt specific to
            // this cockpit.
            shiftLamp.SetTransform(new Vector3(-0.194f, 0.730f, 0.642f), Quaternion.Euler(0, -1.4f, -90));
        }

        public override void Remove()
        {
            base.Remove();
        }

        public override void Update()
        {
            base.Update();

            // 8000 rpm maps to the full 216-degree sweep: 2000 rpm gives -108 + 54 = -54 degrees.
            // No clamp is applied.
            float rpm = phisics.engine.currentRPM / 8000.0f;
            float spd = phisics.velocity.z / 66.66f;
            Vector3 axes = rotationAxis;

            angle = -108.0f + 216.0f * rpm;
            ratioArrow.localRotation = Quaternion.AngleAxis(angle, axes) * baseRotation;

            // 66.66 on velocity.z gives the full 270 degrees, so half that, 33.33, centres the
            // needle at 0.
            angle = -135.0f + 270.0f * spd;
            speedArrow.localRotation = Quaternion.AngleAxis(angle, axes) * baseRotation;

        }
    }

}
