/*
 * Defines the tournament event. TournamentActivity takes its phases and rewards from a
 * TournamentInitData, and before each race picks the opponent's drag car from the region's current
 * ladder level. It sets its difficulty by comparing the player's car with that opponent.
 */
using System.Collections.Generic;
using System.Text;
using LanteTra.Common;
using DB.Cars;
using DB.Race;

namespace DB.Activty.Events
{
	public class TournamentInitData : PhasedRewardInitData
	{
		public TournamentInitData()
		{
		}

		public override void ParseJSON(Dictionary<string, object> root)
		{
			base.ParseJSON(root);
		}
	}

	public class TournamentActivity : PhasedEvent
	{
		public CarInstanceInfo playerCar;

		public TournamentActivity(TournamentInitData initData) :
			base(initData, EventActivityType.tournament)
		{
		}

		public override int GetDifficulty(Car car)
		{
			// This depends on opponentCar, which InitActivityRace assigns, so it gives a useful
			// value only after a race has been set up.
			return DragDiffyciltyCarToinstance(car, opponentCar);
		}

		protected override void InitActivityRace()
		{
			base.InitActivityRace();

			opponentCar = region.GetRandomDragCar(region.currentLadderLevel);
		}

		public override void ToJSON(StringBuilder stream)
		{
			base.ToJSON(stream);
		}

		public override void ParceJSON(Dictionary<string, object> root)
		{
			base.ParceJSON(root);
		}
	}
}
