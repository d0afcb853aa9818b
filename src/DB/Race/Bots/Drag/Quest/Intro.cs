/*
 * A scripted intro opponent that holds full throttle, switches on nitro past z = 300, and upshifts
 * on the same ratio-share rule as the other bots. It applies no torque scaling or shift bonuses.
 */
namespace DB.Race.Bots.Drag.Quest
{
    using DB.Race;
    using DB.Race.Bots.Drag;

    public class Intro : Bot
    {
        public Intro(RaceMember member, DB.Race.Race race) : base(member, race)
        {
        }

        public override void Update()
        {
            base.Update();
            switch (base.race.state)
            {
                case RaceState.classicStartProcess:
                    base.raceMember.physic.control.throttle = 1f;
                    break;

                case RaceState.inProgress:
                    base.raceMember.physic.control.throttle = 1f;
                    if (base.raceMember.physic.gearBox.gearIndex != 0)
                    {
                        // Once past z = 300, EnableNitro is called every frame.
                        if (base.raceMember.physic.position.z > 300f)
                        {
                            base.raceMember.physic.engine.EnableNitro();
                        }
                        if (base.raceMember.physic.gearBox.clutch && (base.raceMember.physic.gearBox.gearIndex < base.raceMember.physic.gearBox.gearCount))
                        {
                            float ratioShare = base.raceMember.physic.engine.currentRatio / base.raceMember.physic.engine.maxRatios;
                            // Example: an optimal ratio of 0.8 makes it shift once the share
                            // exceeds 0.825.
                            if ((ratioShare > (base.raceMember.physic.optimalRatios[base.raceMember.physic.gearBox.gearIndex] + 0.025f)) || (ratioShare > 0.97f))
                            {
                                base.raceMember.physic.gearBox.ChangeUp(false);
                            }
                        }
                    }
                    break;
            }
        }
    }
}
