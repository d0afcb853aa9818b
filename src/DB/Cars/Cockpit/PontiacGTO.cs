/*
 * Sets up one car's cockpit and animates its rpm and speed needles. Texture names are built from
 * car.prefab.model, so one class serves any model whose bundle follows the "car_<model>_..."
 * pattern. SetCar makes the arrow, dashboard, interior, steering and mirror materials, and reuses
 * a chrome material taken from the car. Update needs the needle transforms SetCar finds, and the
 * needles rest at a steeper 298.2-degree tilt.
 */
using System.Collections.Generic;
using UnityEngine;
using LanteTra;

namespace DB.Cars.Cockpit {
	public class PontiacGTO : CockpitController {
		
		/// <summary>
		/// Dial up axis after the tilt; needle rotations turn about it.
		/// </summary>
		Vector3		rotationAxis;
		/// <summary>
		/// Needle rest pose, 298.2 degrees about X.
		/// </summary>
		Quaternion	baseRotation;
		Transform	ratioArrow;
		Transform	speedArrow;
		/// <summary>
		/// Holds the rpm angle, then the speed angle, within one Update.
		/// </summary>
		float		angle;

		public PontiacGTO( Car car ) : base( car ) {
			baseRotation = Quaternion.Euler( 298.2f, 0, 0 );
			rotationAxis = ( baseRotation ) * Vector3.up;

			shiftLamp = new SimpleLamp();
			shiftLamp.CreateGO();
		}

		public override void SetCar( BodyObject cockpitModel, DB.Physic.Car.CarPhysic phisics ) {
			base.SetCar( cockpitModel, phisics );

			BundleDescriptor bundle = this.car.modelBundle;

			// Find returns null if a child is missing, and Update would then throw.
			ratioArrow = this.cocpitTransform.Find( "rpm_arrow" );
			speedArrow = this.cocpitTransform.Find( "speed_arrow" );
			
			//// ARROWS
			arrowMaterial = new Material( CockpitController.cockpit_illum_alpha );

			// For a model value of 7, for example, this looks up "car_7_dashboard_arrows".
			arrowMaterial.SetTexture( "_baseTexture", bundle.GetObjectOrNull<Texture2D>( "car_" + car.prefab.model + "_dashboard_arrows" ) );
			
			SetCockpitMaterial( arrowMaterial, new GameObject[] { this.cocpitTransform.Find( "rpm_arrow" ).gameObject, this.cocpitTransform.Find( "speed_arrow" ).gameObject } );
			
			//// DASHBOARD
			dashboardMaterial = new Material( CockpitController.cockpit_illum_opacue ); 

			dashboardMaterial.SetTexture( "_baseTexture", bundle.GetObjectOrNull<Texture2D>( "car_" + car.prefab.model + "_dashboard" ) );

			SetCockpitMaterial( dashboardMaterial, new GameObject[] { this.cocpitTransform.Find( "dashboard" ).gameObject } );

			//// interior

			cocpitMaterial = new Material( CockpitController.cockpit_base_shader );

			cocpitMaterial.SetTexture( "_baseTexture", bundle.GetObjectOrNull<Texture2D>( "car_" + car.prefab.model + "_cockpit_albedo" ) );
			cocpitMaterial.SetTexture( "_paramTexture", bundle.GetObjectOrNull<Texture2D>( "car_" + car.prefab.model + "_cockpit_surface" ) );
			cocpitMaterial.SetTexture( "_detailsTexture", bundle.GetObjectOrNull<Texture2D>( "car_" + car.prefab.model + "_cockpit_details" ) );

			SetCockpitMaterial( cocpitMaterial, new GameObject[] { this.cocpitTransform.Find( "interior" ).gameObject } );

			//// steer

			steerMaterial = new Material( CockpitController.cockpit_base_shader );

			steerMaterial.SetTexture( "_baseTexture", bundle.GetObjectOrNull<Texture2D>( "car_" + car.prefab.model + "_steer_albedo" ) );
			steerMaterial.SetTexture( "_paramTexture", bundle.GetObjectOrNull<Texture2D>( "car_" + car.prefab.model + "_steer_surface" ) );
			steerMaterial.SetTexture( "_detailsTexture", bundle.GetObjectOrNull<Texture2D>( "car_" + car.prefab.model + "_steer_details" ) );

			SetCockpitMaterial( steerMaterial, new GameObject[] { this.cocpitTransform.Find( "steer_wheel" ).gameObject, this.cocpitTransform.Find( "black_rubber" ).gameObject } );
			
			//// chrome

			var chromeMaterial = this.car.GetSharedMaterial( Car.SurfaceMaterialID.chrome_cockpit );
			chromeMaterial.SetTexture( "_Cube", this.car.paint_Body._cubemap );

			// The child name " 1", with its leading space, must match the model exactly.
			SetCockpitMaterial( chromeMaterial, new GameObject[] { this.cocpitTransform.Find( "chrome" ).gameObject, this.cocpitTransform.Find( " 1" ).gameObject } );

			mirrorMaterial = new Material( CockpitController.cockpit_flatMirror );

			mirrorMaterial.SetTexture( "_Cube", this.car.paint_Body._cubemap );

			SetCockpitMaterial( mirrorMaterial, new GameObject[] { this.cocpitTransform.Find( "mirror" ).gameObject } );

			shiftLamp.SetCar( cockpitModel, phisics );
			shiftLamp.SetTransform( new Vector3( -0.194f, 0.73f, 0.642f ), Quaternion.Euler( 0, -1.4f, -90 ) );
		}

		public override void Remove () {
			// With no deflector material created here, cleanup is left to the base.
			base.Remove();
		}

		public override void Update () {
			base.Update();

			// Rpm over 8000 and forward velocity over 66.66, neither clamped.
			float ratio = phisics.engine.currentRPM / 8000f;
			float ratio2 = phisics.velocity.z / 66.66f;

			var c = rotationAxis;

			// 0 rpm gives -108 degrees, 4000 gives 0 and 8000 gives 108.
			angle = -108 + 216f * ratio;
			ratioArrow.localRotation = ( Quaternion.AngleAxis( angle, c ) * baseRotation );

			// Velocity 0 gives -135 degrees, 33.33 gives 0 and 66.66 gives 135.
			angle = -135f + 270 * ratio2;
			speedArrow.localRotation = ( Quaternion.AngleAxis( angle, c ) * baseRotation );
		}

	}

}
