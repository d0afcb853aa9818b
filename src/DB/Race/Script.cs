/*
 * Base for the logic that drives a race. The constructor hooks RaceStateChanged into the race's
 * onStateChanged, so each state change resets stateTime and is passed on through
 * onRaceStateChanged, while Update adds frame time to it. Subclasses create the player in slot 0
 * and the opponent in slot 1 through the CreateMember helpers, which register them with the race.
 */
using DB.Activty;
using DB.Cars;
using DB.Environments;
using DB.Race;
using DB.GUI.Cameras;
using LanteTra.Tools.Unity;
using DB.Physic.Car;
// using CielaSpike; (no such namespace in this version)
using LanteTra;
using LanteTra.UI;
using UnityEngine;

namespace DB.Race
{
	public abstract class Script
	{
		protected Race race;
		/// <summary>
		/// Seconds since the last race state change.
		/// </summary>
		public float stateTime = 0f;
		protected Environments.Race environment;



		protected RaceMember player;
		protected RaceMember opponent;

		protected Activty.Activity activity;

		public Script(Race race)
		{
			this.race = race;
			this.activity = race.activity;
			race.onStateChanged += this.RaceStateChanged;
		}

		public virtual void SetEnvironment(Environments.Race environment)
		{
			this.environment = environment;
		}

		public virtual void LoadResource(System.Action compliteCB)
		{
			// With nothing to load, the callback runs at once.
			compliteCB();
		}

		public virtual void EnteryPoint()
		{
		}

		public virtual void ProcessEvent()
		{
		}

		protected RaceMember CreateMember_Player()
		{
			this.player = new RaceMember(0);
			this.player.car = Car.selected.Clone(true);
			this.race.RegisterMember(this.player, true);
			return this.player;
		}

		protected RaceMember CreateMember_Player(string instansePath, int variant)
		{
			this.player = new RaceMember(0);

			// The environment must already be set through SetEnvironment, since the new car is
			// built with it.
			this.player.car = new Car(CarDefenition.ParceInstanceDefinitionFromResource(instansePath, this.player, variant), this.environment);

			this.race.RegisterMember(this.player, true);
			return this.player;
		}

		protected RaceMember CreateMember_Opponent(string instansePath, int variant)
		{
			this.opponent = new RaceMember(1);

			this.opponent.car = new Car(CarDefenition.ParceInstanceDefinitionFromResource(instansePath, this.opponent, variant), this.environment);

			this.race.RegisterMember(this.opponent, false);

			return this.opponent;
		}

		public event System.Action<RaceState> onRaceStateChanged;

		public virtual void RaceStateChanged(RaceState oldState, RaceState newState, bool handled)
		{
			this.stateTime = 0;
			if (onRaceStateChanged != null)
			{
				onRaceStateChanged(newState);
			}
		}

		public virtual void ProcessRaceState()
		{
		}

		public virtual void Update(float dT)
		{
			this.stateTime += dT;
		}

		public virtual void Remove()
		{

		}
	}
}
