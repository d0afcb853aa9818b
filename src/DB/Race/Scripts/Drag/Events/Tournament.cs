/*
 * Runs a tournament drag race. The player is created first, then the opponent inside a random
 * state seeded from the tournament's race seed, then the bot. The opponent's engine is then
 * boosted according to the tournament phase. Heating starts at entry, and each in-progress frame
 * applies the standard finish check and win rule.
 */
using DB.Activty.Events;
using DB.GUI;
using DB.Race.Drag;
using LanteTra.Tools.Unity;
using UnityEngine;

namespace DB.Race.Scripts.Drag.Events
{
	using DB.Environments;
	using RaceState = DB.Race.RaceState;

	public class Tournament : Drag_Event
	{
		protected TournamentActivity activityTournament;
		public Tournament(DB.Race.Drag.Drag_Event race, TournamentActivity activityTournament) : base(race, activityTournament)
		{
			this.activityTournament = activityTournament;
		}

		public override void SetEnvironment (Race environment)
		{
			base.SetEnvironment(environment);
			CreateMember_Player ();

			Debug.Log("Tournament activity started!");

			Common.PushRandomState(activityTournament.raceRandomSeed);
			RaceMember oponent = CreateMember_Opponent (
				activity.opponentCar.path,
				activity.opponentCar.variant
			);
			Common.PopRandomSeed();
			
			CreateOpponentBot();

			// The boost is lerped by the progress within the phase: phase_1 runs from 1.0 to 1.02,
			// phase_2 from 1.025 to 1.045 and phase_3 from 1.05 to 1.075, so phase_2 at 0.5
			// progress gives 1.035. Any other phase adds no boost.
			switch (activityTournament.phase)
			{
				case EventPhase.phase_1:
					opponent.physic.AddModificator(new Physic.Car.Modificators.EnginePowerup (Mathf.Lerp(1.0f, 1.020f, activityTournament.currentPhaseProgress)));
					break;
				case EventPhase.phase_2:
					opponent.physic.AddModificator(new Physic.Car.Modificators.EnginePowerup (Mathf.Lerp(1.025f, 1.045f, activityTournament.currentPhaseProgress)));
					break;
				case EventPhase.phase_3:
					opponent.physic.AddModificator(new Physic.Car.Modificators.EnginePowerup (Mathf.Lerp(1.05f, 1.075f, activityTournament.currentPhaseProgress)));
					break;
			}
		}

		public override void EnteryPoint ()
		{
			base.EnteryPoint ();
			DefaultHeatingStart();
		}

		public override void RaceStateChanged (RaceState oldState, RaceState newState, bool handled)
		{
			base.RaceStateChanged (oldState, newState, handled);
		}

		public override void Update (float dT)
		{
			base.Update (dT);
			
			switch (race.state)
			{
				case RaceState.inProgress:
				{
					StandartDragWinCheck(StandartDragWinAction);
					break;
				}
			}
		}
	}
}
