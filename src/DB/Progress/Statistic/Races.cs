using System.Collections.Generic;
using DB.Events;
using System;
using System.Text;

using LanteTra;
using LanteTra.Network;

namespace DB.Progress.Statistic
{
	/// <summary>
	/// Race statistics. Load reads nothing, so after a load all fields keep their defaults.
	/// </summary>
	public class Races
	{
		public int common_distance { get; private set; }
		public int common_wheely { get; private set; }
		public int common_win { get; private set; }
		public int common_lose { get; private set; }
		public float common_best { get; private set; }
		public int race_random { get; private set; }

		public void Load(Dictionary<string, object> json)
		{

		}

		/// <summary>
		/// The wheelie count is saved under the key "wheelly".
		/// </summary>
		public void Save(StringBuilder stream)
		{
			stream.Append("\"common\":{");
			stream.Append("\"dist\":").Append(common_distance);
			stream.Append(",\"wheelly\":").Append(common_wheely);
			stream.Append(",\"win\":").Append(common_win);
			stream.Append(",\"lose\":").Append(common_lose);
			// best is a float and is appended with the current culture. Under a comma-decimal
			// culture this can produce invalid JSON.
			stream.Append(",\"best\":").Append(common_best);
			stream.Append('}');
		}

		public void BindEvents()
		{
		}
	}
}
