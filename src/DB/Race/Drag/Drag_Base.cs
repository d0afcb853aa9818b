/*
 * Rules shared by every drag race variant. It takes mode and distance from the activity's race
 * definition, runs the tire-heating phase, grades the player's launch, and rewards or penalizes
 * shifts for the member at index 0. Race state drives the flow: BeginRace moves to startPrepare,
 * and BeginStartProcess picks the classic or roll-on start state. StateChanged then adds launch
 * torque and grades a classic start when the race enters inProgress. Heating runs from
 * StartHeating to HeatingComplited, and Update ticks the TireHeating object only while in
 * tireHeating.
 */
namespace DB.Race.Drag
{
    using DB.Activty;
    using DB.Activty.Events;
    using DB.Cars;
    using DB.Environments;
    using RaceState = DB.Race.RaceState;
    using DB.GUI.Cameras;
    using DB.GUI.Race.Notification;
    using DB.Physic.Car;
    using DB.Physic.Car.Modificators;
    using DB.Race;
    using DB.Race.Scripts.Drag;
    using System;
    using UnityEngine;

    public class Drag_Base : DB.Race.Race
    {
        /// <summary>
        /// Race types other than the three handled leave the enum's default value.
        /// </summary>
        public readonly DragRaceMode mode;
        protected DB.Race.Scripts.Drag.Drag_Base _dragScript;
        /// <summary>
        /// Quarter and half mile in meters. Any other length leaves 0.
        /// </summary>
        public readonly float raceDistance;
        public TireHeating heating;
        private RaceMember heatingPlayer;
        /// <summary>
        /// Parameters returned by the heating member's OnHeatingPreparing. Their efficiency scales
        /// the final heat.
        /// </summary>
        private HeatingParams wheelHeatingData;

        public event Action<float> onHeatingComplited;

        public event Action<ShiftingState> onShifting;

        public Drag_Base(Activity activity) : base(activity)
        {
            switch (activity.raceDefinition.type)
            {
                case RaceType.expert_drag:
                    this.mode = DragRaceMode.expert;
                    break;

                case RaceType.rollon_drag:
                    this.mode = DragRaceMode.rollon;
                    break;

                case RaceType.drag:
                    this.mode = DragRaceMode.classic;
                    break;
            }
            switch (activity.raceDefinition.length)
            {
                case RaceLength.quarter:
                    this.raceDistance = 402.34f;
                    break;

                case RaceLength.half:
                    this.raceDistance = 804.67f;
                    break;
            }
            // The empty handler means HeatingComplited can raise the event without a null check.
            this.onHeatingComplited += delegate (float heat) {
            };
            base.onStateChanged += new Action<RaceState, RaceState, bool>(this.StateChanged);
        }

        /// <summary>
        /// Grades the player's classic launch from the gearbox shifting phase. Best sets tier 2
        /// plus a 3% power and grip bonus for 0.7; good sets tier 1 and 1.5%. Any other phase
        /// leaves the tier and adds no bonus, but still reaches StartEvent.
        /// </summary>
        public void CheckClassicStarting()
        {
            RaceMember playerControllMember = this.playerControllMember;
            ShiftingState shiftingPhase = playerControllMember.physic.gearBox.shiftingPhase;
            switch (shiftingPhase)
            {
                case ShiftingState.best:
                    playerControllMember.progress.startingTier = 2;
                    playerControllMember.physic.AddModificator(new PowerAndGripBonus(1.03f, 0.7f));
                    // The notification object is created and not stored.
                    new ClassicStarting(ClassicStarting.Tier.best, 1.03f);
                    break;

                case ShiftingState.good:
                    playerControllMember.progress.startingTier = 1;
                    playerControllMember.physic.AddModificator(new PowerAndGripBonus(1.015f, 0.7f));
                    new ClassicStarting(ClassicStarting.Tier.good, 1.015f);
                    break;
            }
            this.StartEvent(shiftingPhase);
        }

        /// <summary>
        /// Grades an expert launch by reaction time: up to 0.15 is best, up to 0.25 is good,
        /// otherwise bad. Example: 0.2 gives tier 1 and StartEvent(good). No power bonus is added
        /// here.
        /// </summary>
        public void CheckExpertStarting()
        {
            RaceMember playerControllMember = this.playerControllMember;
            float reaction = playerControllMember.progress.reaction;
            if (reaction <= 0.15f)
            {
                playerControllMember.progress.startingTier = 2;
                new ExpertStarting(ExpertStarting.Tier.best, false, reaction);
                this.StartEvent(ShiftingState.best);
            }
            else if (reaction <= 0.25f)
            {
                playerControllMember.progress.startingTier = 1;
                new ExpertStarting(ExpertStarting.Tier.good, false, reaction);
                this.StartEvent(ShiftingState.good);
            }
            else
            {
                playerControllMember.progress.startingTier = 0;
                new ExpertStarting(ExpertStarting.Tier.bad, false, reaction);
                this.StartEvent(ShiftingState.early);
            }
        }

        /// <summary>
        /// Grades a roll-on launch by rollout with strict bounds: below 0.6 is best and below 1 is
        /// good. So exactly 0.6 counts as good and exactly 1 is reported as late.
        /// </summary>
        public void CheckRolloutStarting()
        {
            RaceMember playerControllMember = this.playerControllMember;
            float rollout = playerControllMember.progress.rollout;
            if (rollout < 0.6f)
            {
                playerControllMember.progress.startingTier = 2;
                new ExpertStarting(ExpertStarting.Tier.best, true, rollout);
                this.StartEvent(ShiftingState.best);
            }
            else if (rollout < 1f)
            {
                playerControllMember.progress.startingTier = 1;
                new ExpertStarting(ExpertStarting.Tier.good, true, rollout);
                this.StartEvent(ShiftingState.good);
            }
            else
            {
                new ExpertStarting(ExpertStarting.Tier.bad, true, rollout);
                playerControllMember.progress.startingTier = 1;
                this.StartEvent(ShiftingState.late);
            }
        }

        /// <summary>
        /// Subclasses may override this; Drag_Online replaces it with nothing.
        /// </summary>
        public virtual void EndHeating()
        {
            this.SetState(RaceState.tireHeatingEnded);
        }

        /// <summary>
        /// The raw heat goes to progress, while physics gets heat times efficiency. Example: 0.8
        /// with efficiency 0.9 applies 0.72. StartHeating must run first so heatingPlayer and
        /// wheelHeatingData are set.
        /// </summary>
        public void HeatingComplited(float heat)
        {
            this.heatingPlayer.progress.heatingState = heat;
            this.heatingPlayer.physic.SetHeatingProgress(heat * this.wheelHeatingData.efficiency);
            this.onHeatingComplited(heat);
        }

        /// <summary>
        /// Index 0 gets shift grading and, in expert mode, cockpit preparation. Every other member
        /// gets a fixed heating of 0.6.
        /// </summary>
        public override void RegisterMember(RaceMember member, bool controllerByPlayer)
        {
            base.RegisterMember(member, controllerByPlayer);
            if (member.index == 0)
            {
                if (this.mode == DragRaceMode.expert)
                {
                    member.prepareToCocpit = true;
                }
                // Runs at each gear switch start, but ignores switches outside inProgress and
                // those made from gear index 0.
                member.car.physic.gearBox.onSwitchStart += (delegate (GearBox gbx) {
                    if (this.state == RaceState.inProgress)
                    {
                        if (gbx.gearIndex != 0)
                        {
                            OptimalShiftingData optimalShiftingData = gbx.optimalShiftingData;
                            switch (gbx.shiftingPhase)
                            {
                                case ShiftingState.best:
                                    member.progress.shiftingBest++;
                                    member.car.physic.AddModificator(new PowerAndGripBonus(optimalShiftingData.bonusPower, optimalShiftingData.bonusTime));
                                    new Shifting(Shifting.Tier.best, optimalShiftingData.bonusPower);
                                    break;

                                case ShiftingState.good:
                                {
                                    member.progress.shiftingGood++;
                                    // The good tier halves the part above 1. Example: bonusPower
                                    // 1.1 gives 1.05.
                                    float halfBonusPower = 1f + ((optimalShiftingData.bonusPower - 1f) * 0.5f);
                                    member.car.physic.AddModificator(new PowerAndGripBonus(halfBonusPower, optimalShiftingData.bonusTime));
                                    new Shifting(Shifting.Tier.good, halfBonusPower);
                                    break;
                                }
                                case ShiftingState.late:
                                    // A late shift cuts power and grip by 5% for 0.75. Other
                                    // phases add no modificator.
                                    member.car.physic.AddModificator(new PowerAndGripBonus(0.95f, 0.75f));
                                    new Shifting(Shifting.Tier.late, 0.95f);
                                    break;
                            }
                            // Raised for every graded switch, including phases that received
                            // nothing.
                            if (this.onShifting != null)
                            {
                                this.onShifting(gbx.shiftingPhase);
                            }
                        }
                    }
                });
            }
            else
            {
                member.physic.SetHeatingProgress(0.6f);
            }
        }

        public override void RaceEntaryPoint()
        {
        }

        /// <summary>
        /// Both modes reach startPrepare. Roll-on sets every member's heating to 0.5 instead of
        /// running a heating phase.
        /// </summary>
        public override void BeginRace()
        {
            switch (this.mode)
            {
                case DragRaceMode.expert:
                case DragRaceMode.classic:
                    this.SetState(RaceState.startPrepare);
                    break;

                case DragRaceMode.rollon:
                    Debug.Log("Это рулон. Пропускаемп прогрев!");
                    foreach (RaceMember member in this.members)
                    {
                        if (member != null)
                        {
                            member.physic.SetHeatingProgress(0.5f);
                        }
                    }
                    this.SetState(RaceState.startPrepare);
                    break;
            }
        }

        /// <summary>
        /// Expert reuses the classic start state but lowers engine volume: 0.6 for index 0 and 0.2
        /// for the others. Otherwise the values are 1 and 0.5.
        /// </summary>
        public override void BeginStartProcess()
        {
            base.semophoreState = SemophoreState.stady;
            float vol = 1f;
            float othersVolume = 0.5f;
            switch (this.mode)
            {
                case DragRaceMode.classic:
                    this.SetState(RaceState.classicStartProcess);
                    break;

                case DragRaceMode.rollon:
                    this.SetState(RaceState.rollonStartProcess);
                    break;

                case DragRaceMode.expert:
                    vol = 0.6f;
                    othersVolume = 0.2f;
                    this.SetState(RaceState.classicStartProcess);
                    break;
            }
            for (int i = 0; i < this.members.Length; i++)
            {
                RaceMember member2 = this.members[i];
                if (member2 != null)
                {
                    member2.car.effectSystem.SetVolume((i == 0) ? vol : othersVolume);
                }
            }
        }

        /// <summary>
        /// Moves each non-null member to the heating spot for its index, faces it along that spot's
        /// forward vector and prewarms its physics. Only then does it start heating for
        /// members[playerIndex], which must be non-null.
        /// </summary>
        public TireHeating StartHeating(int playerIndex = 0)
        {
            for (int i = 0; i < this.members.Length; i++)
            {
                RaceMember member = this.members[i];
                if (member != null)
                {
                    PathPoint heatingPlace = base.raceMap.GetHeatingPlace(i);
                    CarPhysic physic = member.physic;
                    physic.position = heatingPlace.position;
                    physic.rotation = Quaternion.LookRotation(heatingPlace.forward);
                    physic.Prewarm(150);
                }
            }
            TireHeating heating = this.StartHeating(this.members[playerIndex]);
            this.SetState(RaceState.tireHeating);
            return heating;
        }

        /// <summary>
        /// Sets the state, then stores the heating member and params. It builds the TireHeating,
        /// the BurnOut camera and the heating GUI, and hands that camera to the environment.
        /// </summary>
        private TireHeating StartHeating(RaceMember member)
        {
            this.SetState(RaceState.tireHeating);
            this.wheelHeatingData = member.OnHeatingPreparing();
            this.heatingPlayer = member;
            this.heating = new TireHeating(member, this.wheelHeatingData);
            BurnOut cameraController = new BurnOut(member.physic, this.heating);
            DB.GUI.Race.Heating.TireHeating gui = new DB.GUI.Race.Heating.TireHeating(this, this.heating, cameraController);
            this.heating.gui = gui;
            base.environment.cameraController = cameraController;
            return this.heating;
        }

        /// <summary>
        /// Only classic mode gets ThrottleTorque and launch grading. Expert passes through
        /// classicStartProcess too, but the mode check excludes it.
        /// </summary>
        private void StateChanged(RaceState past, RaceState current, bool silence)
        {
            switch (current)
            {
                case RaceState.classicStartProcess:
                    if (this.mode == DragRaceMode.classic)
                    {
                        foreach (RaceMember member in this.members)
                        {
                            if (member != null)
                            {
                                member.physic.AddModificator(new ThrottleTorque());
                            }
                        }
                    }
                    break;

                case RaceState.inProgress:
                    if (this.mode == DragRaceMode.classic)
                    {
                        this.CheckClassicStarting();
                    }
                    break;
            }
        }

        /// <summary>
        /// TireHeating.Update is ticked only while in the tireHeating state, so heating must exist
        /// by then.
        /// </summary>
        public override void Update(float deltaTime)
        {
            base.Update(deltaTime);
            switch (base.state)
            {
                case RaceState.tireHeating:
                    this.heating.Update();
                    break;
            }
        }

        /// <summary>
        /// The setter keeps base.script pointing at the same drag script.
        /// </summary>
        public DB.Race.Scripts.Drag.Drag_Base dragScript
        {
            get => 
                this._dragScript;
            set
            {
                this._dragScript = value;
                base.script = value;
            }
        }
    }
}
