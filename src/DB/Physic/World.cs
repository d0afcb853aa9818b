/*
 * Steps every registered car through several substeps per call; each substep applies gravity, runs
 * the car's Update and integrates it, car by car in list order. After all substeps the beforeSinc
 * event fires, then each car's onUpdate, then the world's onUpdate with the frame time.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DB.Physic
{
	public class World
	{
		public const float g = 9.81f;
		public const float stepTime = 0.003f;
		public static readonly Vector3 gravity = new Vector3(0, -World.g, 0 );

		List<Car.CarPhysic> cars;
		public float timeStep;
		public float deltaTime;
		public int currentStepIndex;

		public World()
		{
			cars = new List<Car.CarPhysic>(10);
		}

		/// <summary>
		/// Sub steps per frame of the variable stepping (Update(float)); 7 by default.
		/// </summary>
		int stepsPerFrame = 7;

		public World( int stepsPerFrame ) : this()
		{
			// Zero or negative counts fall back to 7.
			this.stepsPerFrame = stepsPerFrame > 0 ? stepsPerFrame : 7;
		}
		
		public event System.Action beforeSinc;

		public void AddCar( Car.CarPhysic car ) { cars.Add( car ); }

		public void RemoveCar( Car.CarPhysic car ) { cars.Remove( car ); }

		public event System.Action<float> onUpdate;

		public float updateCycleOffset { get; private set; }

		/// <summary>
		/// Fixed stepping uses 0.003 s per step, so 5 steps give a deltaTime of 0.015. deltaTime
		/// holds the whole frame before the substeps run, and updateCycleOffset gives the current
		/// substep's start within it.
		/// </summary>
		public void Update( int stepCount )
		{
			deltaTime = stepCount * stepTime;
			timeStep = stepTime;
			
			currentStepIndex += stepCount;

			for ( int j = 0; j < stepCount; j ++ )
			{
				updateCycleOffset = j * stepTime;
				for ( int i = 0; i < cars.Count; i ++ )
				{
					Car.CarPhysic car = cars[i];
					car.ApplayAcceleration( gravity );
					car.Update();	
					car.IntegratePhysic();
				}
			}
			
			if (beforeSinc != null) beforeSinc();

			for ( int i = 0; i < cars.Count; i ++ )
			{
				Car.CarPhysic car = cars[i];
				if ( car.onUpdate != null )
				{
					car.onUpdate();
				}
			}
			
			if ( onUpdate != null )
			{
				onUpdate( deltaTime );
			}
		}
		
		/// <summary>
		/// Variable stepping: stepsPerFrame (7 unless given) equal substeps of the given frame time,
		/// for example 0.021 s gives 0.003 s each.
		/// </summary>
		public void Update( float deltaTime )
		{
			// Unlike the fixed version, this leaves currentStepIndex and updateCycleOffset
			// unchanged.
			this.deltaTime = deltaTime;
			timeStep = deltaTime / stepsPerFrame;

			int stepCount = stepsPerFrame;
			
			for ( int j = 0; j < stepCount; j ++ )
			{
				for ( int i = 0; i < cars.Count; i ++ )
				{
					Car.CarPhysic car = cars[i];
					car.ApplayAcceleration( gravity );
					car.Update();	
					car.IntegratePhysic();
				}
			}

			if (beforeSinc != null) beforeSinc();


			for ( int i = 0; i < cars.Count; i ++ )
			{
				Car.CarPhysic car = cars[i];
				if ( car.onUpdate != null )
				{
					car.onUpdate();
				}
			}

			if ( onUpdate != null )
			{
				onUpdate( this.deltaTime );
			}
		}
	}
}
