/*
 * Prepares one car's cockpit and keeps its gauges moving. The constructor fixes the needle tilt
 * and creates a shift lamp. SetCar makes materials from car_13 textures in the car's bundle,
 * applies each to named children through SetCockpitMaterial, and places the lamp. Update turns the
 * rpm and speed needles from the physics state, and uses transforms SetCar looked up, so it must
 * follow SetCar.
 */
using System.Collections.Generic;
using UnityEngine;
using LanteTra;

namespace DB.Cars.Cockpit {
	public class Mazda_Rx7 : CockpitController {
		
		/// <summary>
		/// Tilted up axis; needles rotate about it to stay on the dial face.
		/// </summary>
		Vector3		rotationAxis;
		/// <summary>
		/// Needle rest pose, 282.7 degrees about X.
		/// </summary>
		Quaternion	baseRotation;
		Transform	ratioArrow;
		Transform	speedArrow;
		Material	deflectors;
		/// <summary>
		/// Reused for both needle angles within one Update.
		/// </summary>
		float		angle;

		public Mazda_Rx7( Car car ) : base( car ) {
			baseRotation = Quaternion.Euler( 282.7f, 0, 0 );
			rotationAxis = ( baseRotation ) * Vector3.up;

			shiftLamp = new SimpleLamp();
			shiftLamp.CreateGO();
		}

		

		public override void SetCar( BodyObject cockpitModel, DB.Physic.Car.CarPhysic phisics ) {
			base.SetCar( cockpitModel, phisics );

			BundleDescriptor bundle = this.car.modelBundle;

			// Find gives null for an absent child, which Update would then dereference.
			ratioArrow = this.cocpitTransform.Find( "rpm_arrow" );
			speedArrow = this.cocpitTransform.Find( "speed_arrow" );
			
			//// interior

			cocpitMaterial = new Material( CockpitController.cockpit_base_shader );

			cocpitMaterial.SetTexture( "_baseTexture", bundle.GetObjectOrNull<Texture2D>( "car_13_cockpit_albedo" ) );
			cocpitMaterial.SetTexture( "_paramTexture", bundle.GetObjectOrNull<Texture2D>( "car_13_cockpit_surface" ) );
			cocpitMaterial.SetTexture( "_detailsTexture", bundle.GetObjectOrNull<Texture2D>( "car_13_cockpit_details" ) );

			// Every Find(...).gameObject here throws if the model lacks the child, so names must
			// match.
			SetCockpitMaterial( cocpitMaterial, new GameObject[] { this.cocpitTransform.Find( "interior" ).gameObject, this.cocpitTransform.Find( "plastic" ).gameObject } );

			//// steer

			steerMaterial = new Material( CockpitController.cockpit_base_shader );

			steerMaterial.SetTexture( "_baseTexture", bundle.GetObjectOrNull<Texture2D>( "car_13_steer_albedo" ) );
			steerMaterial.SetTexture( "_paramTexture", bundle.GetObjectOrNull<Texture2D>( "car_13_steer_surface" ) );
			steerMaterial.SetTexture( "_detailsTexture", bundle.GetObjectOrNull<Texture2D>( "car_13_steer_details" ) );

			SetCockpitMaterial( steerMaterial, new GameObject[] { this.cocpitTransform.Find( "steer_wheel" ).gameObject } );

			//// DASHBOARD
			dashboardMaterial = new Material( CockpitController.cockpit_illum_opacue ); 

			dashboardMaterial.SetTexture( "_baseTexture", bundle.GetObjectOrNull<Texture2D>( "car_13_dashboard" ) );

			SetCockpitMaterial( dashboardMaterial, new GameObject[] { this.cocpitTransform.Find( "Object001" ).gameObject } );
			
			//// ARROWS
			arrowMaterial = new Material( CockpitController.cockpit_illum_alpha );

			arrowMaterial.SetTexture( "_baseTexture", bundle.GetObjectOrNull<Texture2D>( "car_13_dashboard_arrows" ) );
			
			SetCockpitMaterial( arrowMaterial, new GameObject[] { this.cocpitTransform.Find( "rpm_arrow" ).gameObject, this.cocpitTransform.Find( "speed_arrow" ).gameObject } );

			//// deflectors
			
			deflectors = new Material( CockpitController.cockpit_base_shader );
			
			deflectors.SetTexture( "_baseTexture", bundle.GetObjectOrNull<Texture2D>( "car_13_deflector_albedo" ) );
			deflectors.SetTexture( "_paramTexture", bundle.GetObjectOrNull<Texture2D>( "car_13_deflector_surface" ) );
			deflectors.SetTexture( "_detailsTexture", bundle.GetObjectOrNull<Texture2D>( "car_13_deflector_details" ) );
			
			SetCockpitMaterial( deflectors, new GameObject[] { this.cocpitTransform.Find( "Object002" ).gameObject } );

			//// MIRROR

			mirrorMaterial = new Material( CockpitController.cockpit_flatMirror );

			// The mirror shares the body paint's cubemap.
			mirrorMaterial.SetTexture( "_Cube", this.car.paint_Body._cubemap );

			SetCockpitMaterial( mirrorMaterial, new GameObject[] { this.cocpitTransform.Find( "mirror" ).gameObject } );

			//// LAMP

			shiftLamp.SetCar( cockpitModel, phisics );
			// Lamp placement is per model; the rotation matches the other cockpits.
			shiftLamp.SetTransform( new Vector3( 0.519f, 0.653f, 0.415f ), Quaternion.Euler( 0, -1.4f, -90 ) );

		}

		public override void Remove () {
			base.Remove();

			// Covers Remove being called before SetCar made the deflector material.
			if( deflectors != null ) {
				MonoBehaviour.Destroy( deflectors );
			}
		}

		public override void Update () {
			base.Update();

			// Rpm over 8000 and forward velocity over 66.66, both unclamped.
			float ratio = phisics.engine.currentRPM / 8000f;
			float ratio2 = phisics.velocity.z / 66.66f;

			var c = rotationAxis;

			// 0 rpm points to -108 degrees, 4000 to 0 and 8000 to 108; higher rpm keeps turning.
			angle = -108 + 216f * ratio;
			ratioArrow.localRotation = ( Quaternion.AngleAxis( angle, c ) * baseRotation );

			// Velocity 0 gives -135 degrees, 33.33 gives 0 and 66.66 gives 135; negative values go
			// below -135.
			angle = -135f + 270 * ratio2;
			speedArrow.localRotation = ( Quaternion.AngleAxis( angle, c ) * baseRotation );
		}

	}

}
