/*
 * Test-drive quest in which the player drives a given car, optionally against a spirit bot that
 * replays a recorded run. When recording is on, each frame in progress stores the player's z and y
 * position, rotation, velocities, gear and state time, and at race end the record becomes a
 * TestDriveSpirit passed to onEnding. SetTestinCar, and SetSpirit when a spirit is wanted, must be
 * called before SetEnvironment, which clones those cars into members.
 */
using System.Collections.Generic;
using UnityEngine;


namespace DB.Race.Scripts.Drag.Quests
{

    /// <summary>
    /// One recorded sample: progress is its state time, and progressNext is the next sample's time,
    /// filled in by ProcessKeys.
    /// </summary>
    public struct SpiritKeyFrame
    {

        public float progress;
        public float progressNext;

        public Vector2 position;
        public Quaternion rotation;

        public Vector3 velocity;
        public Vector3 angularVel;

        public int gear;

        /// <summary>
        /// Position and velocities are blended linearly and rotation spherically by p; gear comes
        /// from a without blending, and the progress fields stay at 0. Example: p = 0.5 between
        /// positions (0,0) and (10,2) gives (5,1).
        /// </summary>
        public static SpiritKeyFrame Lerp(SpiritKeyFrame a, SpiritKeyFrame b, float p)
        {
            return new SpiritKeyFrame{
                position = Vector2.Lerp(a.position, b.position, p),
                rotation = Quaternion.Slerp(a.rotation, b.rotation, p),
                velocity = Vector3.Lerp(a.velocity, b.velocity, p),
                angularVel = Vector3.Lerp(a.angularVel, b.angularVel, p),
                gear = a.gear
            };
        }

    }


    public class TestDriveSpirit
    {
        public SpiritKeyFrame[] frames;
        public ProgressState progressState;

        /// <summary>
        /// Links each frame to the next frame's progress; for frames at 0, 0.02 and 0.04 the
        /// progressNext values become 0.02, 0.04 and 0, since the last frame is skipped. An empty
        /// array runs no iterations, and returning this allows chaining after an initializer.
        /// </summary>
        public TestDriveSpirit ProcessKeys() {
            for (var i = 0; i < frames.Length - 1; i++)
            {
                frames[i].progressNext = frames[i + 1].progress;
            }
            return this;
        }
    }


    public class TestDrive : _Base
    {
        public event System.Action<TestDriveSpirit> onEnding;


        bool writeSpirit;
        List<SpiritKeyFrame> spiritRecord;


        Cars.Car testingCar;
        Cars.Car spiritCar;
        TestDriveSpirit spirit;

        public TestDrive(DB.Race.Drag.Drag_Quest race, bool writeSpirit = false) : base(race)
        {
            this.writeSpirit = writeSpirit;
            if (this.writeSpirit)
            {
                // Pre-sized for 2000 frames; the list grows past that if needed.
                spiritRecord = new List<SpiritKeyFrame>(2000);
            }
        }


        public TestDrive SetTestinCar(Cars.Car testingCar)
        {
            this.testingCar = testingCar;
            return this;
        }


        public override void SetEnvironment(Environments.Race environment)
        {
            base.SetEnvironment(environment);
            player = new RaceMember(0);
            player.car = testingCar.Clone(true);
            race.RegisterMember(player, true);

            // Without a spirit no opponent or bot is created; with one, the opponent starts at
            // heating progress 1 and is driven by Drag_BotSpirit.
            if (spirit != null)
            {
                opponent = new RaceMember(1);
                opponent.car = spiritCar.Clone(true);
                race.RegisterMember(opponent, false);
                opponent.car.physic.SetHeatingProgress(1f);
                race.bots = new DB.Race.Bots.Bot[1] { new Bots.Drag.Drag_BotSpirit(opponent, drag_race, spirit) };
            }


        }


        public override void EnteryPoint()
        {
            base.EnteryPoint();
            DefaultHeatingStart();
        }


        public TestDrive SetSpirit(Cars.Car spiritCar, TestDriveSpirit spirit)
        {
            this.spiritCar = spiritCar;
            this.spirit = spirit;
            return this;
        }



        public override void RaceStateChanged(RaceState oldState, RaceState newState, bool handled)
        {
            base.RaceStateChanged(oldState, newState, handled);
            switch (newState)
            {
                case RaceState.ended:
                    {

                        Debug.Log("Гонка завершена!");

                        if (writeSpirit)
                        {
                            if (spirit != null)
                            {
                                // While recording, an existing spirit's stored progress replaces
                                // the opponent's, so the result shows the recorded run's values.
                                race.opponentMember.progress = spirit.progressState;
                            }
                            onEnding(new TestDriveSpirit
                            {
                                progressState = race.playerControllMember.progress,
                                frames = spiritRecord.ToArray()
                            }.ProcessKeys());
                            
                        }
                    }
                    break;
            }
        }


        public override void Update(float dT)
        {
            base.Update(dT);

            switch (race.state)
            {
                case RaceState.inProgress:
                    {
                        // The win check runs before sampling, so the frame on which the race
                        // finishes is still recorded.
                        StandartDragWinCheck(StandartDragWinAction);

                        if (writeSpirit)
                        {
                            // Only z and y of the physics position are kept, and progress uses the
                            // base stateTime.
                            SpiritKeyFrame frame = new SpiritKeyFrame
                            {
                                position = new Vector2(player.physic.position.z, player.physic.position.y),
                                progress = this.stateTime,
                                velocity = player.physic.velocity,
                                angularVel = player.physic.angularVelocity,
                                rotation = player.physic.rotation,
                                gear = player.physic.gearBox.targetGearIndex
                            };
                            
                            spiritRecord.Add(frame);
                        }
                        
                    }
                    break;
            }
        }
    }

}
