/*
 * Holds a driver's name and stage range; ParseJSON overwrites all three fields from a JSON
 * dictionary.
 */
using System.Collections.Generic;
using LanteTra.Common;

namespace DB.Activty
{
	public struct DriverDescription
	{
		public int stageMin;
		public int stageMax;
		public string name;

		/// <summary>
		/// Both stages start at 0.
		/// </summary>
		public DriverDescription(string name)
		{
			this.name = name;
			stageMin = 0;
			stageMax = 0;
		}

		public void ParseJSON(Dictionary<string, object> root)
		{
			name = root.GetString("name", null);
			stageMin = root.GetInt("stageMin", 0);
			stageMax = root.GetInt("stageMax", 0);
		}
	}
}
