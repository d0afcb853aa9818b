/*
 * Base for the drive variants: CarPhysic.Update sets motorTorque each tick, then calls
 * TorqueDistribution and RatioCalculation, which do nothing here.
 */
using DB.Cars;
using UnityEngine;

namespace DB.Physic.Car
{
    public abstract class Drive
    {
        protected CarPhysic carPhisic;
        public float motorTorque;
        public readonly DriveType driveType;

        public Drive(CarPhysic carPhisic, DriveType driveType)
        {
            this.carPhisic = carPhisic;
            this.driveType = driveType;
        }

        public virtual void TorqueDistribution() { }
        public virtual void RatioCalculation() { }
    }
}
