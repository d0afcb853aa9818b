/*
 * Counts race results from the race ending event and stores them in the progress JSON. BindEvents
 * hooks RaceEnded to the event manager. Load and Save read and write the counters as a fragment
 * without outer braces, which Statistics.Save wraps under its race key.
 */
using System.Collections.Generic;
using DB.Events;
using System;
using System.Text;

using LanteTra;
using LanteTra.Common;
using LanteTra.Network;

namespace DB.Progress.Statistic
{
	/// <summary>
	/// Race statistics, counted from the race end events.
	/// </summary>
	public class Races
	{
		public int common_distance { get; private set; }
		public int common_wheely { get; private set; }
		public int common_win { get; private set; }
		public int common_lose { get; private set; }
		/// <summary>
		/// The lowest positive finish time seen so far; 0 means no time has been recorded yet.
		/// </summary>
		public float common_best { get; private set; }
		public int race_random { get; private set; }

		public void Load(Dictionary<string, object> json)
		{
			var common = json.GetJSON("common", 5);
			common_distance = common.GetInt("dist", 0);
			common_wheely = common.GetInt("wheelly", 0);
			common_win = common.GetInt("win", 0);
			common_lose = common.GetInt("lose", 0);
			common_best = common.GetFloat("best", 0f);
			race_random = json.GetInt("random", 0);
		}

		public void Save(StringBuilder stream)
		{
			stream.Append("\"common\":{");
			stream.Append("\"dist\":").Append(common_distance);
			stream.Append(",\"wheelly\":").Append(common_wheely);
			stream.Append(",\"win\":").Append(common_win);
			stream.Append(",\"lose\":").Append(common_lose);
			// Written with the invariant culture so the number always uses a dot, such as 12.5,
			// whatever the device locale.
			stream.Append(",\"best\":").Append(common_best.ToString(System.Globalization.CultureInfo.InvariantCulture));
			stream.Append('}');
			stream.Append(",\"random\":").Append(race_random);
		}

		public void BindEvents()
		{
			// Removing the handler before adding it keeps a single subscription when BindEvents is
			// called more than once.
			Manager.onRaceEnded -= RaceEnded;
			Manager.onRaceEnded += RaceEnded;
		}

		public void UnbindEvents()
		{
			Manager.onRaceEnded -= RaceEnded;
		}

		/// <summary>
		/// The player's result: won or lost, the drag's distance, the best (lowest) finish time,
		/// and random races. The physics reports no wheelies, so their count stays as loaded.
		/// </summary>
		void RaceEnded(Race_Ending evnt)
		{
			if (evnt.state.winner)
				common_win++;
			else
				common_lose++;
			var drag = evnt.race as DB.Race.Drag.Drag_Base;
			if (drag != null)
				common_distance += (int)drag.raceDistance;
			// Starting from 0, a time of 12.3 becomes the best and a later 11.8 replaces it, while
			// 13.0 or a time of zero or below is ignored.
			if (evnt.state.raceTime > 0f && (common_best <= 0f || evnt.state.raceTime < common_best))
				common_best = evnt.state.raceTime;
			if (evnt.race.activity is DB.Activty.Activity_Random)
				race_random++;
		}
	}
}
