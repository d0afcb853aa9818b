/*
 * Dresses one car's cockpit model and animates its two dial needles. The constructor fixes the
 * needle tilt and creates a shift lamp. SetCar builds materials from the car's bundle textures,
 * gives each to SetCockpitMaterial with the child objects it covers, and places the lamp. Update
 * turns the needles from the physics state, so it relies on SetCar having found them first.
 */
using System.Collections.Generic;
using UnityEngine;
using LanteTra;

namespace DB.Cars.Cockpit {
	public class Honda_Integra : CockpitController {
		
		/// <summary>
		/// The base rotation's up axis; needles spin about it so they stay in the tilted dial
		/// plane.
		/// </summary>
		Vector3		rotationAxis;
		/// <summary>
		/// Rest pose shared by both needles, a tilt of 282.7 degrees about X.
		/// </summary>
		Quaternion	baseRotation;
		Transform	ratioArrow;
		Transform	speedArrow;
		Material	deflectors;
		/// <summary>
		/// Scratch value reused for the rpm needle and then the speed needle in one Update.
		/// </summary>
		float		angle;

		public Honda_Integra( Car car ) : base( car ) {
			baseRotation = Quaternion.Euler( 282.7f, 0, 0 );
			rotationAxis = ( baseRotation ) * Vector3.up;

			shiftLamp = new SimpleLamp();
			shiftLamp.CreateGO();
		}

		

		public override void SetCar( BodyObject cockpitModel, DB.Physic.Car.CarPhysic phisics ) {
			base.SetCar( cockpitModel, phisics );

			BundleDescriptor bundle = this.car.modelBundle;

			// Transform.Find returns null for a missing child, and Update would then throw on
			// these needles.
			ratioArrow = this.cocpitTransform.Find( "rpm_arrow" );
			speedArrow = this.cocpitTransform.Find( "speed_arrow" );
			
			//// interior

			cocpitMaterial = new Material( CockpitController.cockpit_base_shader );

			cocpitMaterial.SetTexture( "_baseTexture", bundle.GetObjectOrNull<Texture2D>( "car_15_cockpit_albedo" ) );
			cocpitMaterial.SetTexture( "_paramTexture", bundle.GetObjectOrNull<Texture2D>( "car_15_cockpit_surface" ) );
			cocpitMaterial.SetTexture( "_detailsTexture", bundle.GetObjectOrNull<Texture2D>( "car_15_cockpit_details" ) );

			// Each Find(...).gameObject throws if the model lacks that child, so these names must
			// match the model.
			SetCockpitMaterial( cocpitMaterial, new GameObject[] { this.cocpitTransform.Find( "interior" ).gameObject, this.cocpitTransform.Find( "plastic" ).gameObject } );

			//// steer

			steerMaterial = new Material( CockpitController.cockpit_base_shader );

			steerMaterial.SetTexture( "_baseTexture", bundle.GetObjectOrNull<Texture2D>( "car_15_steer_albedo" ) );
			steerMaterial.SetTexture( "_paramTexture", bundle.GetObjectOrNull<Texture2D>( "car_15_steer_surface" ) );
			steerMaterial.SetTexture( "_detailsTexture", bundle.GetObjectOrNull<Texture2D>( "car_15_steer_details" ) );

			SetCockpitMaterial( steerMaterial, new GameObject[] { this.cocpitTransform.Find( "steer_wheel" ).gameObject } );

			//// DASHBOARD
			dashboardMaterial = new Material( CockpitController.cockpit_illum_opacue ); 

			dashboardMaterial.SetTexture( "_baseTexture", bundle.GetObjectOrNull<Texture2D>( "car_15_dashboard" ) );

			SetCockpitMaterial( dashboardMaterial, new GameObject[] { this.cocpitTransform.Find( "Object001" ).gameObject } );
			
			//// ARROWS
			arrowMaterial = new Material( CockpitController.cockpit_illum_alpha );

			arrowMaterial.SetTexture( "_baseTexture", bundle.GetObjectOrNull<Texture2D>( "car_15_dashboard_arrows" ) );
			
			SetCockpitMaterial( arrowMaterial, new GameObject[] { this.cocpitTransform.Find( "rpm_arrow" ).gameObject, this.cocpitTransform.Find( "speed_arrow" ).gameObject } );

			//// deflectors
			
			deflectors = new Material( CockpitController.cockpit_base_shader );
			
			deflectors.SetTexture( "_baseTexture", bundle.GetObjectOrNull<Texture2D>( "car_15_deflector_albedo" ) );
			deflectors.SetTexture( "_paramTexture", bundle.GetObjectOrNull<Texture2D>( "car_15_deflector_surface" ) );
			deflectors.SetTexture( "_detailsTexture", bundle.GetObjectOrNull<Texture2D>( "car_15_deflector_details" ) );
			
			SetCockpitMaterial( deflectors, new GameObject[] { this.cocpitTransform.Find( "Object002" ).gameObject } );

			//// MIRROR

			mirrorMaterial = new Material( CockpitController.cockpit_flatMirror );

			// The mirror reuses the cubemap of the car's body paint rather than a bundle texture.
			mirrorMaterial.SetTexture( "_Cube", this.car.paint_Body._cubemap );

			SetCockpitMaterial( mirrorMaterial, new GameObject[] { this.cocpitTransform.Find( "mirror" ).gameObject } );

			//// LAMP

			shiftLamp.SetCar( cockpitModel, phisics );
			shiftLamp.SetTransform( new Vector3( 0.52f, 0.71f, 0.679f ), Quaternion.Euler( 0, -1.4f, -90 ) );
		}

		public override void Remove () {
			base.Remove();

			// The deflector material exists only after SetCar, so this check covers Remove running
			// before it.
			if( deflectors != null ) {
				MonoBehaviour.Destroy( deflectors );
			}
		}

		public override void Update () {
			base.Update();

			// Rpm over 8000 and forward velocity over 66.66; neither ratio is clamped.
			float ratio = phisics.engine.currentRPM / 8000f;
			float ratio2 = phisics.velocity.z / 66.66f;

			var c = rotationAxis;

			// Maps 0 rpm to -108 degrees, 4000 to 0 and 8000 to 108; 10000 rpm would swing to 162.
			angle = -108 + 216f * ratio;
			// Rotating about the tilted axis after baseRotation keeps the needle on the dial face.
			ratioArrow.localRotation = ( Quaternion.AngleAxis( angle, c ) * baseRotation );

			// Z velocity 0 gives -135 degrees, 33.33 gives 0 and 66.66 gives 135; negative
			// velocity drives it below -135.
			angle = -135f + 270 * ratio2;
			speedArrow.localRotation = ( Quaternion.AngleAxis( angle, c ) * baseRotation );
		}

	}

}
