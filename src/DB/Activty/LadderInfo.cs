/*
 * Holds one ladder opponent filled from JSON: the car, the race type and length, the map, the win
 * money and experience, an extra reward block and up to three ProgressReward slots. ParceJSON
 * writes to the struct itself, so it must be called on a variable and not on a copy. Each reward
 * is built from the entry's type, count and param, with 0 passed for any of them.
 */
using System.Collections.Generic;
using DB.Progress;
using DB.Race;
using LanteTra.Common;
namespace DB.Activty
{
	public struct LadderInfo
	{
		public string carInstance;

		public int carPrefab;

		public string opponentName;

		public float drag_402;

		public int rewardCount;

		public int winMoney;

		public int winExpa;

		public MapID mapId;

		public RaceDefinition raceDefinition;

		public ProgressReward reward_1;

		public ProgressReward reward_2;

		public ProgressReward reward_3;

		public AddRewardInfo addRewardinfo;

		public void ParceJSON(Dictionary<string, object> root)
		{
			this.opponentName = root.GetString("name", null);
			this.carPrefab = root.GetInt("carPrefab", 0);
			this.drag_402 = root.GetFloat("drag", 0f);
			this.carInstance = root.GetString("car", null);
			this.raceDefinition = new RaceDefinition((RaceType)root.GetInt("rType", 1), (RaceLength)root.GetInt("rLength", 1));
			this.mapId = (MapID)root.GetInt("map", 0);
			List<object> array = root.GetArray("rewList", -1);
			// This counts every entry in the list, but only the first three are stored.
			this.rewardCount = array.Count;
			// Both winMoney and winExpa pass 2000 as the second argument to GetInt, unlike the 0
			// passed for the other numbers.
			this.winMoney = root.GetInt("winMoney", 2000);
			this.winExpa = root.GetInt("winExpa", 2000);
			Dictionary<string, object> root2 = root.GetJSON("addRew", -1);
			this.addRewardinfo = AddRewardInfo.Parse(root2);
			// A slot past the end of the list is not written, so one entry leaves reward_2 and
			// reward_3 at their earlier values.
			if (this.rewardCount >= 1)
			{
				Dictionary<string, object> json = array.GetJSON(0, null);
				this.reward_1 = ProgressReward.Create((RewardType)json.GetInt("type", 0), json.GetInt("count", 0), json.GetInt("param", 0));
			}
			if (this.rewardCount >= 2)
			{
				Dictionary<string, object> json2 = array.GetJSON(1, null);
				this.reward_2 = ProgressReward.Create((RewardType)json2.GetInt("type", 0), json2.GetInt("count", 0), json2.GetInt("param", 0));
			}
			if (this.rewardCount >= 3)
			{
				Dictionary<string, object> json3 = array.GetJSON(2, null);
				this.reward_3 = ProgressReward.Create((RewardType)json3.GetInt("type", 0), json3.GetInt("count", 0), json3.GetInt("param", 0));
			}
		}
	}
}
