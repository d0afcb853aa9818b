/*
 * All-wheel drive: while the clutch is engaged, motorTorque is halved, limited when the nose
 * rises, and split between axles by their relative wheel speeds. The engine ratio comes from the
 * rear wheels alone.
 */
using DB.Cars;
using UnityEngine;

namespace DB.Physic.Car
{
    public class Drive_Full : Drive
    {
        public Drive_Full(CarPhysic carPhisic) : base(carPhisic, DriveType.full) { }

        public override void TorqueDistribution()
        {
            Suspension[] susp = carPhisic.suspensionPhysic;

            if (carPhisic.gearBox.clutch == true)
            {
                float backAngularVelocity = (susp[0].angularVelocity + susp[1].angularVelocity) * 0.5f;
                float forwardAngularVelocity = (susp[2].angularVelocity + susp[3].angularVelocity) * 0.5f;
                float angularVelocitySum = backAngularVelocity + forwardAngularVelocity;
                // The faster axle's share goes to the other axle: rear 30 and front 10 give
                // diffPercent 0.75, so each front wheel gets 0.75 and each rear wheel 0.25 of the
                // halved torque. A zero sum splits evenly.
                float diffPercent = angularVelocitySum != 0 ? backAngularVelocity / angularVelocitySum : 0.5f;
                float invDiffPercent = 1f - diffPercent;


                // atach wheels
                float wheelTorque = 0.5f;
                if (carPhisic.wheelieBarPhysic == null)
                {
                    // wheely controled
                    float carVerticalDirection = carPhisic.forward.y;
                    if (carVerticalDirection > 0.2f)
                    {
                        // Same nose-up fade as rear drive, ((0.5 − forward.y)/0.3)², reaching zero
                        // at forward.y 0.5.
                        float cached = (0.5f - carVerticalDirection) / 0.3f;
                        if (cached < 0) cached = 0;
                        cached *= cached;
                        wheelTorque *= cached;
                    }
                }
                // The field itself is scaled; CarPhysic.Update assigns it afresh before each call.
                motorTorque *= wheelTorque;

                diffPercent *= motorTorque;
                invDiffPercent *= motorTorque;

                susp[0].motorTorque = invDiffPercent;
                susp[1].motorTorque = invDiffPercent;

                susp[2].motorTorque = diffPercent;
                susp[3].motorTorque = diffPercent;
            }
            else
            {
                susp[0].motorTorque = 0;
                susp[1].motorTorque = 0;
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
                // Only the rear wheels set the engine ratio, even though all four are driven.
                float ratio = ((susp[0].angularVelocity + susp[1].angularVelocity) * 0.5f) * gearBox.gear;

                if (gearBox.switchingComplited == true)
                {
                    carPhisic.engine.LockClutch(ratio, gearBox.gearIndex == 1 ? 0.8f : 0.3f);
                }

                carPhisic.engine.currentRatio = ratio;
            }
        }
    }
}
