/*
 * A scripted quest opponent. It holds full throttle during the start and the race, and uses the
 * same ratio-share upshift rule as Drag_Bot. Unlike Drag_Bot it has no torque scaling, no skill
 * rolls and no shift bonuses.
 */
namespace DB.Race.Bots.Drag.Quest
{
    using DB.Race;
    using DB.Race.Bots.Drag;

    public class FirstRace : Bot
    {
        public FirstRace(RaceMember member, DB.Race.Race race) : base(member, race)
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
                        // Past z = 250, EnableNitro is called on every Update.
                        if (base.raceMember.physic.position.z > 250f)
                        {
                            base.raceMember.physic.engine.EnableNitro();
                        }
                        if (base.raceMember.physic.gearBox.clutch && (base.raceMember.physic.gearBox.gearIndex < base.raceMember.physic.gearBox.gearCount))
                        {
                            float ratioShare = base.raceMember.physic.engine.currentRatio / base.raceMember.physic.engine.maxRatios;
                            // Upshifts above the gear's optimal ratio plus 0.025, or above 0.97
                            // share.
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
