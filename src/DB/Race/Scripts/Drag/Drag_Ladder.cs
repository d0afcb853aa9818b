/*
 * Runs a ladder drag race. The player is created first, then the opponent inside a random state
 * seeded from the activity so it repeats for a given seed, then the bot. Heating starts at entry,
 * and each in-progress frame applies the standard finish and win checks.
 */
using DB.Race.Drag;
using LanteTra.Tools.Unity;

namespace DB.Race.Scripts.Drag
{
	using DB.Environments;
	using RaceState = DB.Race.RaceState;

	public class Drag_Ladder : Drag_Base
	{
		protected DB.Race.Drag.Drag_Ladder ladderRace;
		
		public Drag_Ladder(DB.Race.Drag.Drag_Ladder race) : base(race)
		{
			ladderRace = race;
		}

		public override void SetEnvironment (Race environment)
		{
			base.SetEnvironment(environment);
			CreateMember_Player ();

			Common.PushRandomState(ladderRace.activity.randomSeed);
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
