/*
 * Defines the swap event and the swap tournament. SwapActivity always runs an events race over
 * RaceLength.quarter, reports difficulty 2 for any car, and marks the event complete after each
 * race, win or lose. SwapTournamentActivity runs as a tournament PhasedEvent; before each race it
 * picks the opponent's drag car from the region's current ladder level.
 */
using System.Collections.Generic;
using System.Text;
using LanteTra.Common;
using DB.Activty;
using DB.Cars;
using DB.Race;
// using DB.UI.Common; (no such namespace in this version)
using UnityEngine;

namespace DB.Activty.Events
{
	public class SwapActivity : EventActivity
	{
		public SwapActivity() : base(EventActivityType.swap)
		{
			raceDefinition = new RaceDefinition(RaceType.events, RaceLength.quarter);
		}
		
		public override void RaceEnded(bool win)
		{
			// The base call comes first, so its handling of the result runs before EventComplited.
			base.RaceEnded(win);
			EventComplited();
		}
		
		public CarInstanceInfo playerCar;

		public override int GetDifficulty(Car car)
		{
			return 2;
		}

		public override void ToJSON(StringBuilder stream)
		{
			base.ToJSON(stream);
		}
		
	}

	public class SwapTournamentInitData : PhasedRewardInitData
	{
		public SwapTournamentInitData()
		{
		}

		public override void ParseJSON(Dictionary<string, object> root)
		{
			base.ParseJSON(root);
		}
	}

	public class SwapTournamentActivity : PhasedEvent
	{
		public CarInstanceInfo playerCar;

		public SwapTournamentActivity(SwapTournamentInitData initData) :
			base(initData, EventActivityType.tournament)
		{
		}

		protected override void InitActivityRace()
		{
			// The opponent is chosen only after the base setup has run.
			base.InitActivityRace();

			// The choice depends on region.currentLadderLevel when the race starts.
			opponentCar = region.GetRandomDragCar(region.currentLadderLevel);
			Debug.Log("Акцивация гонки для турнира! " + raceRandomSeed);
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
