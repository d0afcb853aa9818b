/*
 * Runs a boss drag race. The player's car is created first, then the opponent is created under a
 * random state seeded from the activity, so the opponent comes out the same for a given seed, and
 * then the opponent bot. Heating starts at entry, and each in-progress frame applies the standard
 * finish check and win rule.
 */
using LanteTra.Tools.Unity;
using DB.Race.Drag;

namespace DB.Race.Scripts.Drag
{
	using DB.Environments;
	using RaceState = DB.Race.RaceState;

	public class Drag_Boss : Drag_Base
	{
		protected DB.Race.Drag.Drag_Boss bossRace;
		
		public Drag_Boss(DB.Race.Drag.Drag_Boss race) : base(race)
		{
			bossRace = race;
		}

		public override void SetEnvironment (Race environment)
		{
			base.SetEnvironment(environment);
			CreateMember_Player ();

			Common.PushRandomState(bossRace.activity.randomSeed);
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
