/*
 * An AI driver for drag races. Each frame, Update sets the throttle and decides when to shift up.
 * Engine torque is scaled through the engine's onProcessing callback, based on how far the bot
 * leads or trails the player-controlled member, with the two curves blended by skill. The
 * constructor wires up these callbacks and then calls PrepareCarPhisyc, which randomizes tire
 * heating and start timing from botSkill. In roll-on races the in-progress throttle stays at zero
 * until the engine reports an open throttle during the race.
 */
namespace DB.Race.Bots.Drag
{
    using DB.Physic.Car;
    using DB.Physic.Car.Modificators;
    using DB.Race;
    using DB.Race.Drag;
    using LanteTra.Tools.Unity;
    using System;
    using UnityEngine;

    public class Drag_Bot : Bot
    {
        /// <summary>
        /// Throttle value written in the inProgress state. For roll-on it starts at 0 and becomes 1
        /// after the first onThrottling(true) while in progress; every other mode uses 1 from the
        /// start.
        /// </summary>
        private float raceInprogressTorque;
        /// <summary>
        /// Torque multiplier curve keyed by lead, used alone when skill is 0. torqueKoefHigh is
        /// used alone at skill 1, and values in between blend the two.
        /// </summary>
        private AnimationCurve torqueKoefLow;
        private AnimationCurve torqueKoefHigh;
        /// <summary>
        /// Copied once from member.botSkill in the constructor, so later changes to botSkill do not
        /// reach EngineProcessing. The static helpers read botSkill directly.
        /// </summary>
        private float skill;
        /// <summary>
        /// Snapshot of the engine flag, checked when upshifting out of gear index 2.
        /// </summary>
        private bool nitroAvailable;

        public Drag_Bot(RaceMember member, DB.Race.Drag.Drag_Base race) : base(member, race)
        {
            // Every engine processing pass now goes through this bot's torque scaling. No matching
            // unsubscription appears in this class.
            member.physic.engine.onProcessing += new Action<EngineDataStream>(this.EngineProcessing);
            this.nitroAvailable = member.physic.engine.nitroAvailable;
            this.torqueKoefLow = Common.CurveDeserealize("-32.99979:1.154269:0:0;-12.98257:1.071914:-0.009004002:-0.009004002;-7.193246:0.9948213:-0.01221622:-0.01221622;8.345633:0.7046905:-0.02145767:-0.02145767;21.08272:0.507307:0.01311302:0.01311302;32.26783:0.9649007:-0.001113154:-0.001113154");
            this.torqueKoefHigh = Common.CurveDeserealize("-23.15409:1.037821:0:0;-12.14582:1.022802:-0.001960994:-0.001960994;-1.48207:1.004792:-0.001113154:-0.001113154;19.93616:0.9248239:-0.005066395:-0.005066395;39.95368:0.9808506:0:0");
            this.skill = member.botSkill;
            // Only roll-on holds the throttle back and listens for the first throttle opening; any
            // other mode falls to default.
            switch (race.mode)
            {
                case DragRaceMode.rollon:
                    this.raceInprogressTorque = 0f;
                    member.physic.engine.onThrottling += new Action<bool>(this.RollonRaceThrottling);
                    break;

                default:
                    this.raceInprogressTorque = 1f;
                    break;
            }
            // Randomizes heating and start timing before the race begins.
            PrepareCarPhisyc(member);
        }

        /// <summary>
        /// Rolls one random value to reward a bot upshift. Example at skill 0.5: fullBonusChance =
        /// 0.4 and halfBonusBound = 0.4 + 0.35 = 0.75. So a roll below 0.4 gives the full bonus,
        /// 0.4 to 0.75 gives half, and anything higher gives none. At skill 1 the bounds are 0.7
        /// and 1.2, so every roll earns some bonus.
        /// </summary>
        public static void GearChanged(RaceMember member)
        {
            float halfBonusPower;
            float value = UnityEngine.Random.value;
            float fullBonusChance = Mathf.Lerp(0.1f, 0.7f, member.botSkill);
            float halfBonusBound = fullBonusChance + Mathf.Lerp(0.2f, 0.5f, member.botSkill);
            OptimalShiftingData optimalShiftingData = member.physic.gearBox.optimalShiftingData;
            if (value < fullBonusChance)
            {
                member.physic.AddModificator(new PowerAndGripBonus(optimalShiftingData.bonusPower, optimalShiftingData.bonusTime));
                return;
            }
            if (value < halfBonusBound)
            {
                // Halves only the part above 1. For example, bonusPower 1.1 becomes 1.05.
                halfBonusPower = 1f + ((optimalShiftingData.bonusPower - 1f) * 0.5f);
                member.physic.AddModificator(new PowerAndGripBonus(halfBonusPower, optimalShiftingData.bonusTime));
            }
        }

        private void EngineProcessing(EngineDataStream dataStream)
        {
            // How much faster the bot moves along z than the player. It is clamped at 0 so a
            // slower bot is not pushed further back by a negative value.
            float closingSpeed = base.raceMember.physic.velocity.z - base.race.playerControllMember.physic.velocity.z;
            if (closingSpeed < 0f)
            {
                closingSpeed = 0f;
            }
            // Gap along z plus closing speed. Example: bot 10 behind and 5 faster gives lead -10 +
            // 5 = -5, and the curves are evaluated at that value.
            float lead = (base.raceMember.physic.position.z - base.race.playerControllMember.physic.position.z) + closingSpeed;
            float torqueFactor = Mathf.Lerp(this.torqueKoefLow.Evaluate(lead), this.torqueKoefHigh.Evaluate(lead), this.skill);
            // Only positive torque is scaled, so zero or negative torque passes through unchanged.
            if (dataStream.fullTorque > 0f)
            {
                dataStream.fullTorque *= torqueFactor;
            }
        }

        public static void PrepareCarPhisyc(RaceMember member)
        {
            // The mean of three uniform values stays in [0,1] and clusters toward 0.5, so extreme
            // heating results are rarer than with a single roll.
            float roll = (UnityEngine.Random.value + UnityEngine.Random.value + UnityEngine.Random.value) / 3f;
            // The range moves with skill. At skill 0 heating spans -0.2 to 0.4, and at skill 1 it
            // spans 0.75 to 1.15. The clamps below trim the result to [0,1].
            float heating = Mathf.Lerp(Mathf.Lerp(-0.2f, 0.75f, member.botSkill), Mathf.Lerp(0.4f, 1.15f, member.botSkill), roll);
            if (heating < 0f)
            {
                heating = 0f;
            }
            if (heating > 1f)
            {
                heating = 1f;
            }
            member.physic.SetHeatingProgress(heating);
            member.physic.gearBox.SetSkillsLevel(member.botSkill);
            // Multiplier on the start timing value: 1 at skill 0 and 0.5 at skill 1, e.g. 0.75 at
            // skill 0.5.
            float startTimengValue = Mathf.Lerp(1f, 0.5f, member.botSkill);
            // The lambda captures startTimengValue and is added on each call, so calling this
            // twice for one member would stack the multipliers.
            member.onStartTimingProcess += new SimpleFloatProcessing(delegate (ref float t) {
                t *= startTimengValue;
            });
        }

        /// <summary>
        /// Fires on each throttle change until it succeeds. It only acts once the race is
        /// inProgress and the throttle opens, then it removes itself so it runs once.
        /// </summary>
        private void RollonRaceThrottling(bool open)
        {
            if ((base.race.state == RaceState.inProgress) && open)
            {
                this.raceInprogressTorque = 1f;
                // Removing with a new delegate works because delegate equality compares target and
                // method.
                base.raceMember.physic.engine.onThrottling -= new Action<bool>(this.RollonRaceThrottling);
            }
        }

        public override void Update()
        {
            base.Update();
            switch (base.race.state)
            {
                case RaceState.classicStartProcess:
                    // Nudges throttle each frame toward an engine ratio share of 0.85. At a share
                    // of 0.5 it adds 0.0105 per Update, and above 0.85 it subtracts. No clamp is
                    // applied here.
                    base.raceMember.physic.control.throttle += (0.85f - (base.raceMember.physic.engine.currentRatio / base.raceMember.physic.engine.maxRatios)) * 0.03f;
                    break;

                case RaceState.rollonStartProcess:
                    base.raceMember.physic.control.throttle = 0f;
                    break;

                case RaceState.inProgress:
                    base.raceMember.physic.control.throttle = this.raceInprogressTorque;
                    // Gear index 0 is skipped, so shifting only happens from gear 1 upward.
                    if (base.raceMember.physic.gearBox.gearIndex != 0)
                    {
                        // Shifting up needs the clutch flag set and a gear below gearCount.
                        if (base.raceMember.physic.gearBox.clutch && (base.raceMember.physic.gearBox.gearIndex < base.raceMember.physic.gearBox.gearCount))
                        {
                            float ratioShare = base.raceMember.physic.engine.currentRatio / base.raceMember.physic.engine.maxRatios;
                            // Shifts once the ratio share passes that gear's optimal ratio plus
                            // 0.025, or 0.97 in any gear. Example: an optimal value of 0.9
                            // triggers at 0.925.
                            if ((ratioShare > (base.raceMember.physic.optimalRatios[base.raceMember.physic.gearBox.gearIndex] + 0.025f)) || (ratioShare > 0.97f))
                            {
                                // Nitro is switched on when leaving gear index 2, provided the car
                                // has it.
                                if (this.nitroAvailable && (base.raceMember.physic.gearBox.gearIndex == 2))
                                {
                                    base.raceMember.physic.engine.EnableNitro();
                                }
                                base.raceMember.physic.gearBox.ChangeUp(false);
                                // Rolls the shift bonus right after the upshift.
                                GearChanged(base.raceMember);
                            }
                        }
                    }
                    break;
            }
        }
    }
}
