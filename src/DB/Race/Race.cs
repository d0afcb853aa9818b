/*
 * Holds the state of one two-member race: the members registered through RegisterMember, the
 * environment and world, bots, boosters and the script that drives it. A script subscribes to
 * onStateChanged, and SetState delivers state changes to the handlers in order, even when a
 * handler requests another change. Update advances the script and bots, moves the map light anchor
 * with member 0 and turns the rotation input into member 0's steering. The constructor also makes
 * the new race the static currentRace.
 */
using System.Collections.Generic;
using DB.Activty;
using DB.Cars;
using DB.Environments;
using DB.Race;
using DB.GUI.Cameras;
using DB.Physic;
using DB.Physic.Car;
using DB.Race.Bots;
using LanteTra.Tools.Unity;
using LanteTra.UI;
using UnityEngine;
using UnityEngineInternal;
using Random = UnityEngine.Random;
using DB.Boosters;
using System;
// using CielaSpike; (no such namespace in this version)

namespace DB.Race
{
	public class Race
	{
		public RaceMember[] members;
		public Environments.Race environment;
		public World world;

		public ControlState currentControl;

		public Bot[] bots;
		protected Script _script;
		public event Action<RaceState, RaceState, bool> onStateChanged;
		public event Action<SemophoreState> onSephoreChanged;

		public Booster[] boosters;

		public bool enableUserControl = true;

		public bool enableSteering = false;
		protected void StartEvent(ShiftingState state)
		{
			if (onStarting != null)
				onStarting(state);
		}

		private RaceState _raceState = RaceState.undefined;
		public event Action<ShiftingState> onStarting;

		public Map raceMap;
		private SemophoreState _semophoreState = SemophoreState.stady;

		public DB.Activty.Activity activity;

		Queue<RaceState> stateChangeQueue;

		public Race(DB.Activty.Activity activity)
		{
			currentRace = this;
			this.members = new RaceMember[2];
			// Both events start with an empty handler, so SetState and the semophoreState setter
			// can raise them without a null check.
			this.onStateChanged = delegate(RaceState past, RaceState current, bool c)
			{
			};
			this.onSephoreChanged = delegate(SemophoreState s)
			{
			};
			this._semophoreState = SemophoreState.stady;
			this.enableUserControl = true;

			this.activity = activity;
			this.stateChangeQueue = new Queue<RaceState>();
			this._raceState = RaceState.undefined;
		}

		public Script script
		{
			get
			{ return this._script; }
			protected set
			{ this._script = value; }
		}

		public RaceState state
		{
			get { return this._raceState; }
		}

		public SemophoreState semophoreState
		{
			get { return this._semophoreState;}
			set
			{
				// Setting the same value again raises no event.
				if (this._semophoreState == value)
					return;
				this._semophoreState = value;
				this.onSephoreChanged(value);
			}
		}

		public virtual void SetEnvironment(Environments.Race environment)
		{

			this.environment = environment;
			this.world = this.environment.world;
			// The script must be assigned before this is called, since it is passed the same
			// environment.
			this.script.SetEnvironment(this.environment);
		}

		public RaceMember playerControllMember, opponentMember;

		public virtual void RegisterMember(RaceMember member, bool controllerByPlayer)
		{
			this.environment.RegisterCar(member.car);
			// member.index picks the slot in the two-element members array, so it must be 0 or 1.
			this.members[member.index] = member;
			member.physic = member.car.physic;
			member.car.ShowPilot();
			member.physic.SetRace(this);
			member.race = this;
			if (controllerByPlayer)
				this.playerControllMember = member;
			else
				this.opponentMember = member;
		}

		public virtual void ResetmembersState()
		{
			for (var i = 0; i < this.members.Length; i++)
			{
				var member = this.members[i];
				if (member == null)
					continue;
				member.physic.Reset();
				member.physic.RestoreConsumables();
				member.progress.Reset();
			}
		}

		private bool cockpitView = false;

		public static Race currentRace = null;

		public virtual void RaceEntaryPoint()
		{
		}

		public void Init()
		{
			var member = members[0];
			if (member != null)
			{
				// Up to two boosters, from slots 0 and 1, are bound to member 0, and each one uses
				// up one of its count; a booster with no count left is skipped.
				if (this.boosters != null)
				{
					{
						var booster = this.boosters[0];
						if (booster != null && booster.count > 0)
						{
							booster.BindToPlayer(member);
							booster.Decrement(1);
						}	
					}

					{
						var booster = this.boosters[1];
						if (booster != null && booster.count > 0)
						{
							booster.BindToPlayer(member);
							booster.Decrement(1);
						}	
					}
				}

				DB.Events.Manager.Race_PlayerPrepare(member, this);

				Progress.Perk.ApplayRacePerks(this, member);
			}
			for (var i = 0; i < this.members.Length; i++)
			{
				var member1 = this.members[i];

				if (member1 == null)
					continue;
				member1.Prepare();

				member1.car.onModelFullLoad += delegate(Car car) {};
				member1.car.InitEffectSystem(1,false);
				member1.car.InitModel(true, member1.prepareToCocpit, Car.LoadingType.oneMoment);
				member1.physic.PrepareToRace();

			}
			DB.Events.Manager.Race_Begin(this);
		}

		public void SetState(RaceState raceState)
		{
			stateChangeQueue.Enqueue(raceState);

			// A call made from inside a state handler only queues its state; the loop of the outer
			// call then applies it after the current handler returns.
			if (stateChangeQueue.Count != 1)
			{
				return;
			}

			var loopStop = 0;

			while (stateChangeQueue.Count > 0)
			{
				var pastState = this._raceState;
				var current = stateChangeQueue.Peek();
				this._raceState = current;
				this.onStateChanged(pastState, current, false);
				stateChangeQueue.Dequeue();

				loopStop++;
				// More than 50 changes in one call are treated as handlers bouncing states back
				// and forth, and raise an exception.
				if (loopStop > 50)
				{
					throw new Exception("race change state loop!");
				}
			}
		}

		public virtual void BeginRace()
		{
			SetState(RaceState.startPrepare);
		}

		public virtual void BeginStartProcess()
		{
			new System.Exception("method not implement");
		}

		public virtual void EndRace(bool win)
		{
			this.SetState(RaceState.ended);
		}

		public void EnableCarsSound()
		{
			for (var i = 0; i < this.members.Length; i++)
			{
				var member = this.members[i];
				if (member != null)
				{
					member.car.effectSystem.engine.Endable();
				}
			}
		}

		public virtual void Update(float deltaTime)
		{
			if (this.script != null)
				this.script.Update(deltaTime);
			if (this.bots != null)
				for (var i = 0; i < this.bots.Length; i++)
					this.bots[i].Update();

			if (this.members != null)
			{
				var member = this.members[0];
				if (member != null)
				{
					this.raceMap.lightAnchor = member.physic.position;

				}
			}

			//calc controller angle

			if (this.enableUserControl)
			{
				if (this.enableSteering)
				{
					// Input within 0.11 of centre is ignored; larger input is shifted toward zero
					// by 0.11 and scaled by -1.6, so an angle of 0.31 becomes 0.20 and then a
					// steer angle of -0.32.
					float angle = RotationController.angle;
					float delta = 0.11f;
					if (angle < -delta)
					{
						angle += delta;
					}
					else if (angle > delta)
					{
						angle -= delta;
					}
					else
					{
						angle = 0;
					}
					var member = this.members[0];
					if (member != null)
						member.physic.control.steerAngle = angle * -1.6f;
				}
				else
				{
					var member = this.members[0];
					if (member != null)
						member.physic.control.steerAngle = 0f;
				}


			}
		}

		public void Remove()
		{
			for (int i = 0; i < members.Length; i++)
			{
				var member = members[i];
				if (member != null)
				{
					member.Remove();
				}
			}

			if (script != null)
				script.Remove();
		}
	}
}
