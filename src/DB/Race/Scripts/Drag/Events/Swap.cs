/*
 * Runs an event drag race in which the player drives the car named by the swap activity. The
 * player's and the opponent's cars are both created inside one random state seeded from the event
 * activity, then the opponent bot is created. Heating starts at entry, and each in-progress frame
 * applies the standard finish check and win rule.
 */
using LanteTra.Tools.Unity;
using DB.Race.Drag;
using DB.Activty.Events;

namespace DB.Race.Scripts.Drag.Events
{
	using DB.Environments;
	using RaceState = DB.Race.RaceState;

	public class Swap : Drag_Event
	{
		protected SwapActivity activitySwap;
		
		public Swap(DB.Race.Drag.Drag_Event race, SwapActivity swapActivity) : base(race, swapActivity)
		{
			activitySwap = swapActivity;
		}

		public override void SetEnvironment (Race environment)
		{
			base.SetEnvironment(environment);

			// Pushing before both creations and popping after keeps the random draws for both cars
			// tied to the seed.
			Common.PushRandomState(event_race.activity.randomSeed);
			CreateMember_Player (
				activitySwap.playerCar.path,
				activitySwap.playerCar.variant
			);
			CreateMember_Opponent (
				activity.opponentCar.path,
				activity.opponentCar.variant
			);
			Common.PopRandomSeed();

			CreateOpponentBot();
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
