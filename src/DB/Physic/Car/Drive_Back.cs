/*
 * Rear-wheel drive: while the clutch is engaged, splits motorTorque equally over wheels 0 and 1
 * and reports their mean speed times the gear ratio to the engine.
 */
using DB.Cars;
using UnityEngine;

namespace DB.Physic.Car
{
    public class Drive_Back : Drive
    {
        public Drive_Back(CarPhysic carPhisic) : base(carPhisic, DriveType.back) { }

        public override void TorqueDistribution()
        {
            Suspension[] susp = carPhisic.suspensionPhysic;

            if (carPhisic.gearBox.clutch == true)
            {
                // atach wheels
                float wheelTorque = motorTorque * 0.5f;
                if (carPhisic.wheelieBarPhysic == null)
                {
                    // wheely controled
                    float carVerticalDirection = carPhisic.forward.y;
                    // Without a wheelie bar, torque fades as the nose rises by ((0.5 −
                    // forward.y)/0.3)², clamped at 0. At forward.y 0.35 that factor is 0.25 and at
                    // 0.2 it is 1; from 0.5 on, no torque reaches the wheels.
                    if (carVerticalDirection > 0.2f)
                    {
                        float cached = (0.5f - carVerticalDirection) / 0.3f;
                        if (cached < 0) cached = 0;
                        cached *= cached;
                        wheelTorque *= cached;
                    }
                }

                susp[0].motorTorque = wheelTorque;
                susp[1].motorTorque = wheelTorque;
            }
            else
            {
                susp[0].motorTorque = 0;
                susp[1].motorTorque = 0;
            }
        }

        public override void RatioCalculation()
        {
            GearBox gearBox = carPhisic.gearBox;
            if (gearBox.clutch == true)
            {
                Suspension[] susp = carPhisic.suspensionPhysic;
                float ratio = ((susp[0].angularVelocity + susp[1].angularVelocity) * 0.5f) * gearBox.gear;

                if (gearBox.switchingComplited == true)
                {
                    // The clutch locks only after a gear change has completed, with 0.8 in gear
                    // index 1 and 0.3 otherwise.
                    carPhisic.engine.LockClutch(ratio, gearBox.gearIndex == 1 ? 0.8f : 0.3f);
                }

                carPhisic.engine.currentRatio = ratio;
            }
        }
    }
}
