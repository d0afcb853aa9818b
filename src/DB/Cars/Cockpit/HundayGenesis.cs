/*
 * Builds the cockpit look for one car and drives its dial needles. The constructor sets the needle
 * tilt and creates a shift lamp. SetCar then makes materials from car_14 textures in the car's
 * bundle, binds each to named child objects via SetCockpitMaterial, and places the lamp. Update
 * reads engine rpm and forward velocity on each call to turn the needles, so SetCar must come
 * first.
 */
using System.Collections.Generic;
using UnityEngine;
using LanteTra;

namespace DB.Cars.Cockpit {
	public class HundayGenesis : CockpitController {
		
		/// <summary>
		/// Axis the needles spin about, the dial's up direction after the tilt.
		/// </summary>
		Vector3		rotationAxis;
		/// <summary>
		/// Rest tilt of 282.7 degrees about X that every needle rotation builds on.
		/// </summary>
		Quaternion	baseRotation;
		Transform	ratioArrow;
		Transform	speedArrow;
		Material	deflectors;
		/// <summary>
		/// Reused in Update, first for the rpm angle and then for the speed angle.
		/// </summary>
		float		angle;

		public HundayGenesis( Car car ) : base( car ) {
			baseRotation = Quaternion.Euler( 282.7f, 0, 0 );
			rotationAxis = ( baseRotation ) * Vector3.up;

			shiftLamp = new SimpleLamp();
			shiftLamp.CreateGO();
		}

		

		public override void SetCar( BodyObject cockpitModel, DB.Physic.Car.CarPhysic phisics ) {
			base.SetCar( cockpitModel, phisics );

			BundleDescriptor bundle = this.car.modelBundle;

			// A null result here, from a child missing in the model, makes Update throw.
			ratioArrow = this.cocpitTransform.Find( "rpm_arrow" );
			speedArrow = this.cocpitTransform.Find( "speed_arrow" );
			
			//// interior

			cocpitMaterial = new Material( CockpitController.cockpit_base_shader );

			cocpitMaterial.SetTexture( "_baseTexture", bundle.GetObjectOrNull<Texture2D>( "car_14_cockpit_albedo" ) );
			cocpitMaterial.SetTexture( "_paramTexture", bundle.GetObjectOrNull<Texture2D>( "car_14_cockpit_surface" ) );
			cocpitMaterial.SetTexture( "_detailsTexture", bundle.GetObjectOrNull<Texture2D>( "car_14_cockpit_details" ) );

			// Find(...).gameObject throws when the named child is absent, so names must match the
			// model.
			SetCockpitMaterial( cocpitMaterial, new GameObject[] { this.cocpitTransform.Find( "interior" ).gameObject, this.cocpitTransform.Find( "plastic" ).gameObject } );

			//// steer

			steerMaterial = new Material( CockpitController.cockpit_base_shader );

			steerMaterial.SetTexture( "_baseTexture", bundle.GetObjectOrNull<Texture2D>( "car_14_steer_albedo" ) );
			steerMaterial.SetTexture( "_paramTexture", bundle.GetObjectOrNull<Texture2D>( "car_14_steer_surface" ) );
			steerMaterial.SetTexture( "_detailsTexture", bundle.GetObjectOrNull<Texture2D>( "car_14_steer_details" ) );

			SetCockpitMaterial( steerMaterial, new GameObject[] { this.cocpitTransform.Find( "steer_wheel" ).gameObject } );

			//// DASHBOARD
			dashboardMaterial = new Material( CockpitController.cockpit_illum_opacue ); 

			dashboardMaterial.SetTexture( "_baseTexture", bundle.GetObjectOrNull<Texture2D>( "car_14_dashboard" ) );

			SetCockpitMaterial( dashboardMaterial, new GameObject[] { this.cocpitTransform.Find( "Object001" ).gameObject } );
			
			//// ARROWS
			arrowMaterial = new Material( CockpitController.cockpit_illum_alpha );

			arrowMaterial.SetTexture( "_baseTexture", bundle.GetObjectOrNull<Texture2D>( "car_14_dashboard_arrows" ) );
			
			SetCockpitMaterial( arrowMaterial, new GameObject[] { this.cocpitTransform.Find( "rpm_arrow" ).gameObject, this.cocpitTransform.Find( "speed_arrow" ).gameObject } );

			//// deflectors
			
			deflectors = new Material( CockpitController.cockpit_base_shader );
			
			deflectors.SetTexture( "_baseTexture", bundle.GetObjectOrNull<Texture2D>( "car_14_deflector_albedo" ) );
			deflectors.SetTexture( "_paramTexture", bundle.GetObjectOrNull<Texture2D>( "car_14_deflector_surface" ) );
			deflectors.SetTexture( "_detailsTexture", bundle.GetObjectOrNull<Texture2D>( "car_14_deflector_details" ) );
			
			SetCockpitMaterial( deflectors, new GameObject[] { this.cocpitTransform.Find( "Object002" ).gameObject } );

			//// MIRROR

			mirrorMaterial = new Material( CockpitController.cockpit_flatMirror );

			// The mirror reflects the body paint's cubemap.
			mirrorMaterial.SetTexture( "_Cube", this.car.paint_Body._cubemap );

			SetCockpitMaterial( mirrorMaterial, new GameObject[] { this.cocpitTransform.Find( "mirror" ).gameObject } );

			//// LAMP

			shiftLamp.SetCar( cockpitModel, phisics );
			shiftLamp.SetTransform( new Vector3( -0.190f, 0.8f, 0.784f ), Quaternion.Euler( 0, -1.4f, -90 ) );
		}

		public override void Remove () {
			base.Remove();

			// The deflector material is only set by SetCar, hence the null check.
			if( deflectors != null ) {
				MonoBehaviour.Destroy( deflectors );
			}
		}

		public override void Update () {
			base.Update();

			// Rpm is scaled by 8000 and forward velocity by 66.66; neither is clamped.
			float ratio = phisics.engine.currentRPM / 8000f;
			float ratio2 = phisics.velocity.z / 66.66f;

			var c = rotationAxis;

			// Ratio 0 gives -108 degrees and 1 gives 108; 6000 rpm gives 54.
			angle = -108 + 216f * ratio;
			ratioArrow.localRotation = ( Quaternion.AngleAxis( angle, c ) * baseRotation );

			// Velocity 0 gives -135 degrees, 66.66 gives 135; halfway, 33.33, points straight at
			// 0.
			angle = -135f + 270 * ratio2;
			speedArrow.localRotation = ( Quaternion.AngleAxis( angle, c ) * baseRotation );
		}

	}

}
