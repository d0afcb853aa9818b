/*
 * Animates a car on the profile selection screen. RideIn and RideOut restart a routine whose
 * progress climbs from 0 to 1 by half of dT per update, moving the car along z from -20 to 0 or
 * from 0 to 20. Update copies the environment's velocity and advances the routine. Sample writes
 * the offset into the physics position and spins each wheel to match the velocity. Finishing the
 * ride-out removes the car.
 */
using UnityEngine;
using DB.Cars.Animator;
using DB.Environments.Races;
using DB.Physic.Car;
using DB.Environments;

namespace DB.ProfileSelect {
    public class CarAnimator : Cars.Animator.Animator {
        
        enum Routine { rideIn, rideOut, idle }
        struct State {
            public float zOffset;
            public float velocity;
        }

        State physState;
        Environments.ProfileSelect selectEnv;

        Routine routine;
        float routineProgress;
        

        public CarAnimator (Environments.ProfileSelect selectEnv) : base() {
            this.selectEnv = selectEnv;
            routine = Routine.rideIn;
        }

        public void RideIn () {
            routine = Routine.rideIn;
            routineProgress = 0;
        }

        public void RideOut () {
            routine = Routine.rideOut;
            routineProgress = 0;
        }

        public override void Sample (float dT = 1.0f) {
            // Floors dT so the wheel speed below never divides by zero or by a tiny step.
            if (dT <= 0.01f) dT = 0.01f;
            var physData = this.carPhisic;
            var pos = physData.position;
            pos.z = physState.zOffset;
            physData.position = pos;

            var ss = physData.suspensionPhysic;
            if (ss != null) {
                for (int a = 0; a < ss.Length; a++) {
                    var susp = ss[a];
                    // Example: velocity 0.5, wheel radius 0.3 and dT 0.02 give 0.5 / 0.006, about
                    // 83.3.
                    susp.angularVelocity = physState.velocity / (susp.currentWhlRadius * dT);
                }
            }
        }

        public override void Update (float dT) {
            if (!_isPlaying) return;
            physState.velocity = selectEnv.velocity;
            switch (routine) {
            case Routine.rideIn:
                // The ride-in spans 2 units of summed dT: with dT 0.5, progress reaches 0.25 and
                // zOffset is -20 * 0.75 = -15.
                routineProgress += dT / 2;
                if (routineProgress > 1 ) {
                    routineProgress = 1;
                    routine = Routine.idle;
                }
                physState.zOffset = -20 * (1 - routineProgress);
                break;
            case Routine.idle:
                physState.zOffset = 0;
                break;
            case Routine.rideOut:
                routineProgress += dT / 2;
                if (routineProgress > 1) {
                    routineProgress = 1;
                    routine = Routine.idle;
                    Complite();
                    // Skips base.Update because Complite has just removed the car.
                    return;
                }
                physState.zOffset = 20 * routineProgress;
                break;
            }
            base.Update(dT);
        }

        void Complite () {
            car.Remove();
        }
    }
}
