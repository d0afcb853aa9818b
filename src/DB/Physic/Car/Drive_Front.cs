/*
 * Front-wheel drive: while the clutch is engaged, wheels 2 and 3 each get half of motorTorque with
 * no wheelie limit, and their mean speed times the gear ratio becomes the engine's current ratio.
 */
using DB.Cars;
using UnityEngine;

namespace DB.Physic.Car
{
    public class Drive_Front : Drive
    {
        public Drive_Front(CarPhysic carPhisic) : base(carPhisic, DriveType.front) { }

        public override void TorqueDistribution()
        {
            Suspension[] susp = carPhisic.suspensionPhysic;

            if (carPhisic.gearBox.clutch == true)
            {
                // atach wheels
                float wheelTorque = motorTorque * 0.5f;
                susp[2].motorTorque = wheelTorque;
                susp[3].motorTorque = wheelTorque;
            }
            else
            {
                // A disengaged clutch zeroes torque on both driven wheels.
                susp[2].motorTorque = 0;
                susp[3].motorTorque = 0;
            }
        }

        public override void RatioCalculation()
        {
            GearBox gearBox = carPhisic.gearBox;
            if (gearBox.clutch == true)
            {
                Suspension[] susp = carPhisic.suspensionPhysic;
                float ratio = ((susp[2].angularVelocity + susp[3].angularVelocity) * 0.5f) * gearBox.gear;

                if (gearBox.switchingComplited == true)
                {
                    // LockClutch runs only once gear switching has completed, with 0.8 in gear
                    // index 1 and 0.3 otherwise.
                    carPhisic.engine.LockClutch(ratio, gearBox.gearIndex == 1 ? 0.8f : 0.3f);
                }

                carPhisic.engine.currentRatio = ratio;
            }
        }
    }
}
