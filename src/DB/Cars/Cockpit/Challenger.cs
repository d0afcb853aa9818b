/*
 * Builds and animates one car's cockpit interior. The constructor fixes the tilt shared by both
 * gauge needles and creates the shift lamp. SetCar then finds named children of the cockpit model,
 * gives each group a material textured from the car's model bundle, and places the lamp. Update
 * turns the rpm and speed needles from the physics state held by the base class.
 */
using UnityEngine;
using DB.Physic.Car;

namespace DB.Cars.Cockpit
{
    public class Challenger : CockpitController
    {
        private Vector3 rotationAxis;
        private Quaternion baseRotation;
        private Transform ratioArrow;
        private Transform speedArrow;
        private float angle;

        public Challenger(Car car) : base(car)
        {
            // Needles rest tilted 298.2 degrees about X. rotationAxis is their up direction after
            // that tilt, so turning about it spins a needle within the tilted dial.
            baseRotation = Quaternion.Euler(298.2f, 0, 0);
            rotationAxis = baseRotation * Vector3.up;
            shiftLamp = new SimpleLamp();
            shiftLamp.CreateGO();

        }

        public override void SetCar(BodyObject cockpitModel, CarPhysic phisics)
        {
            // The base setup runs first. Transform.Find returns null for a missing child, so a
            // model lacking any name used below throws at its .gameObject access.
            base.SetCar(cockpitModel, phisics);

            LanteTra.BundleDescriptor cockpit = car.modelBundle;

            ratioArrow = cocpitTransform.Find("rpm_arrow");
            speedArrow = cocpitTransform.Find("speed_arrow");

            arrowMaterial = new Material(cockpit_illum_alpha);
            // Keys are built as "car_" + model + suffix. For a model named X, this asks the bundle
            // for "car_X_dashboard_arrows".
            arrowMaterial.SetTexture("_baseTexture", cockpit.GetObjectOrNull<Texture2D>("car_" + car.prefab.model + "_dashboard_arrows"));
            SetCockpitMaterial(arrowMaterial, new GameObject[] { cocpitTransform.Find("rpm_arrow").gameObject, cocpitTransform.Find("speed_arrow").gameObject });

            dashboardMaterial = new Material(cockpit_illum_opacue);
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

            Material chrome = car.GetSharedMaterial(Car.SurfaceMaterialID.chrome_cockpit);
            chrome.SetTexture("_Cube", car.paint_Body._cubemap);
            // chrome is fetched from the car rather than created here, so the cubemap set above
            // changes that material object itself. The children "chrome" and " 1" both receive it.
            SetCockpitMaterial(chrome, new GameObject[] { cocpitTransform.Find("chrome").gameObject, cocpitTransform.Find(" 1").gameObject });

            mirrorMaterial = new Material(cockpit_flatMirror);
            mirrorMaterial.SetTexture("_Cube", car.paint_Body._cubemap);
            SetCockpitMaterial(mirrorMaterial, new GameObject[] { cocpitTransform.Find("mirror").gameObject });

            shiftLamp.SetCar(cockpitModel, phisics);
            shiftLamp.SetTransform(new Vector3(-0.194f, 0.916f, 1.060f), Quaternion.Euler(0, -1.4f, -90));
        }

        public override void Remove()
        {
            base.Remove();
        }

        public override void Update()
        {
            base.Update();

            // The rpm needle is linear over 0 to 8000 rpm: 0 gives -108 degrees, 4000 gives 0,
            // 8000 gives 108. Nothing clamps the value, so 9000 rpm swings the needle to 135.
            float rpm = phisics.engine.currentRPM / 8000.0f;
            float spd = phisics.velocity.z / 66.66f;
            Vector3 axes = rotationAxis;

            angle = -108.0f + 216.0f * rpm;
            ratioArrow.localRotation = Quaternion.AngleAxis(angle, axes) * baseRotation;

            // The speed needle maps velocity.z/66.66 over 270 degrees: 0 gives -135, 33.33 gives
            // 0, 66.66 gives 135. A negative z drives the needle below -135.
            angle = -135.0f + 270.0f * spd;
            speedArrow.localRotation = Quaternion.AngleAxis(angle, axes) * baseRotation;

        }
    }

}
