/*
 * Sets up one car's cockpit and moves its rpm and speed needles. The constructor fixes the needle
 * tilt and creates a shift lamp. SetCar builds materials from the car's bundle textures, assigns
 * each to named child objects through SetCockpitMaterial, and places the lamp. The cockpit
 * textures are car_40 assets, while steering, dashboard, arrow and deflector textures use car_tmp
 * names. Update needs SetCar to have run first, because it rotates the needle transforms found
 * there.
 */
using System.Collections.Generic;
using UnityEngine;
using LanteTra;

namespace DB.Cars.Cockpit {
	public class Honda_NSX : CockpitController {
		
		/// <summary>
		/// Up axis of the tilted dial; both needles rotate about it.
		/// </summary>
		Vector3		rotationAxis;
		/// <summary>
		/// Rest pose of both needles, 282.7 degrees about X.
		/// </summary>
		Quaternion	baseRotation;
		Transform	ratioArrow;
		Transform	speedArrow;
		Material	deflectors;
		/// <summary>
		/// Holds the rpm angle, then is overwritten with the speed angle.
		/// </summary>
		float		angle;

		public Honda_NSX( Car car ) : base( car ) {
			baseRotation = Quaternion.Euler( 282.7f, 0, 0 );
			rotationAxis = ( baseRotation ) * Vector3.up;

			shiftLamp = new SimpleLamp();
			shiftLamp.CreateGO();
		}

		

		public override void SetCar( BodyObject cockpitModel, DB.Physic.Car.CarPhysic phisics ) {
			base.SetCar( cockpitModel, phisics );

			BundleDescriptor bundle = this.car.modelBundle;

			// Find returns null for a missing child, and Update would then fail on these needles.
			ratioArrow = this.cocpitTransform.Find( "rpm_arrow" );
			speedArrow = this.cocpitTransform.Find( "speed_arrow" );
			
			//// interior

			cocpitMaterial = new Material( CockpitController.cockpit_base_shader );

			cocpitMaterial.SetTexture( "_baseTexture", bundle.GetObjectOrNull<Texture2D>( "car_40_cockpit_albedo" ) );
			cocpitMaterial.SetTexture( "_paramTexture", bundle.GetObjectOrNull<Texture2D>( "car_40_cockpit_surface" ) );
			cocpitMaterial.SetTexture( "_detailsTexture", bundle.GetObjectOrNull<Texture2D>( "car_40_cockpit_details" ) );

			// A missing child name here throws at .gameObject, so names must match this model.
			SetCockpitMaterial( cocpitMaterial, new GameObject[] { this.cocpitTransform.Find( "Object006" ).gameObject, this.cocpitTransform.Find( "Object001" ).gameObject } );

			//// steer

			steerMaterial = new Material( CockpitController.cockpit_base_shader );

			steerMaterial.SetTexture( "_baseTexture", bundle.GetObjectOrNull<Texture2D>( "car_tmp_steer_albedo" ) );
			steerMaterial.SetTexture( "_paramTexture", bundle.GetObjectOrNull<Texture2D>( "car_tmp_steer_surface" ) );
			steerMaterial.SetTexture( "_detailsTexture", bundle.GetObjectOrNull<Texture2D>( "car_tmp_steer_details" ) );

			SetCockpitMaterial( steerMaterial, new GameObject[] { this.cocpitTransform.Find( "steer_wheel" ).gameObject } );

			//// DASHBOARD
			dashboardMaterial = new Material( CockpitController.cockpit_illum_opacue ); 

			dashboardMaterial.SetTexture( "_baseTexture", bundle.GetObjectOrNull<Texture2D>( "car_tmp_dashboard" ) );

			SetCockpitMaterial( dashboardMaterial, new GameObject[] { this.cocpitTransform.Find( "Object007" ).gameObject } );
			
			//// ARROWS
			arrowMaterial = new Material( CockpitController.cockpit_illum_alpha );

			arrowMaterial.SetTexture( "_baseTexture", bundle.GetObjectOrNull<Texture2D>( "car_tmp_dashboard_arrows" ) );
			
			SetCockpitMaterial( arrowMaterial, new GameObject[] { this.cocpitTransform.Find( "rpm_arrow" ).gameObject, this.cocpitTransform.Find( "speed_arrow" ).gameObject } );

			//// deflectors
			
			deflectors = new Material( CockpitController.cockpit_base_shader );
			
			deflectors.SetTexture( "_baseTexture", bundle.GetObjectOrNull<Texture2D>( "car_tmp_deflector_albedo" ) );
			deflectors.SetTexture( "_paramTexture", bundle.GetObjectOrNull<Texture2D>( "car_tmp_deflector_surface" ) );
			deflectors.SetTexture( "_detailsTexture", bundle.GetObjectOrNull<Texture2D>( "car_tmp_deflector_details" ) );
			
			// This cockpit has two deflector objects sharing one material.
			SetCockpitMaterial( deflectors, new GameObject[] { this.cocpitTransform.Find( "Object010" ).gameObject, this.cocpitTransform.Find( "Object011" ).gameObject } );

			//// MIRROR

			mirrorMaterial = new Material( CockpitController.cockpit_flatMirror );

			// The mirror takes its cubemap from the body paint.
			mirrorMaterial.SetTexture( "_Cube", this.car.paint_Body._cubemap );

			SetCockpitMaterial( mirrorMaterial, new GameObject[] { this.cocpitTransform.Find( "mirror" ).gameObject } );

			//// LAMP

			shiftLamp.SetCar( cockpitModel, phisics );
			shiftLamp.SetTransform( new Vector3( -0.189f, 0.807f, 0.806f ), Quaternion.Euler( 0, -1.4f, -90 ) );
		}

		public override void Remove () {
			base.Remove();

			// The guard covers Remove being called before SetCar created the material.
			if( deflectors != null ) {
				MonoBehaviour.Destroy( deflectors );
			}
		}

		public override void Update () {
			base.Update();

			// Ratios are rpm over 8000 and forward velocity over 66.66, with no clamping.
			float ratio = phisics.engine.currentRPM / 8000f;
			float ratio2 = phisics.velocity.z / 66.66f;

			var c = rotationAxis;

			// Sweeps 216 degrees: 0 rpm gives -108, 4000 gives 0 and 8000 gives 108.
			angle = -108 + 216f * ratio;
			ratioArrow.localRotation = ( Quaternion.AngleAxis( angle, c ) * baseRotation );

			// Sweeps 270 degrees: velocity 0 gives -135, 33.33 gives 0 and 66.66 gives 135;
			// reverse goes past -135.
			angle = -135f + 270 * ratio2;
			speedArrow.localRotation = ( Quaternion.AngleAxis( angle, c ) * baseRotation );
		}

	}

}
