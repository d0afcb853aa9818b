/*
 * Keeps the wheelie bar's tip, stored relative to the body's mass center, from sinking below y = 0
 * by pushing the car up by the tip's depth.
 */
using UnityEngine;

namespace DB.Physic.Car
{
	public class WheelieBar
	{
		CarPhysic carPhys;
		Vector3 contactPoint;

		public WheelieBar( CarPhysic carPhys )
		{
			this.carPhys = carPhys;
			
			Vector3 massCenter = carPhys.car.bodyMassCenter;
			DB.Cars.WheelieBarData barData = carPhys.car.wheelieBarData;

			contactPoint = barData.basePoint - massCenter;
			
		}

		public void Update( float deltaTime )
		{
			Vector3 contactPointWorld = carPhys.PointToWorld( contactPoint );
			if ( contactPointWorld.y < 0 )
			{
				Vector3 verticalOffset = contactPointWorld;
				verticalOffset.y = 0;				
				carPhys.HitStaticCollider( verticalOffset, Vector3.up, - contactPointWorld.y );
			}
		}
	}
}
