/*
 * Holds the data for one boss race, filled from a JSON dictionary by ParceJSON. That method reads
 * the opponent, the car, the race type and length, the map and an extra reward block, then turns
 * up to three entries of "rewList" into RewardInitData slots. BossInfo is a struct, so ParceJSON
 * must be called on a variable; called on a copy, its writes are lost.
 */
using System.Collections.Generic;
using DB.Cars;
using DB.Conditions;
// using DB.Garage; (no such namespace in this version)
using DB.Progress;
using DB.Race;
using LanteTra.Common;
namespace DB.Activty
{
	public struct BossInfo
	{
		public string carInstance;

		public int carPrefab;

		public string opponentName;

		public float drag_402;

		public int rewardCount;

		public MapID mapId;

		public RaceDefinition raceDefinition;

		public RewardInitData reward_1;

		public RewardInitData reward_2;

		public RewardInitData reward_3;

		public AddRewardInfo addRewardinfo;

		public void ParceJSON(Dictionary<string, object> root)
		{
			this.opponentName = root.GetString("name", null);
			this.carPrefab = root.GetInt("carPrefab", 0);
			this.drag_402 = root.GetFloat("drag", 0f);
			this.carInstance = root.GetString("car", null);
			this.raceDefinition = new RaceDefinition((RaceType)root.GetInt("rType", 1), (RaceLength)root.GetInt("rLength", 1));
			this.mapId = (MapID)root.GetInt("map", 0);
			Dictionary<string, object> root2 = root.GetJSON("addRew", -1);
			this.addRewardinfo = AddRewardInfo.Parse(root2);
			List<object> array = root.GetArray("rewList", -1);
			// rewardCount is the full length of "rewList", even when it has more than three
			// entries.
			this.rewardCount = array.Count;
			// Each slot is filled only if the list reaches it, so with two entries reward_3 keeps
			// its earlier value.
			if (this.rewardCount >= 1)
			{
				Dictionary<string, object> json = array.GetJSON(0, null);
				this.reward_1 = RewardInitData.ParseJSON(json);
			}
			if (this.rewardCount >= 2)
			{
				Dictionary<string, object> json2 = array.GetJSON(1, null);
				this.reward_2 = RewardInitData.ParseJSON(json2);
			}
			if (this.rewardCount >= 3)
			{
				Dictionary<string, object> json3 = array.GetJSON(2, null);
				this.reward_3 = RewardInitData.ParseJSON(json3);
			}
		}
	}
}
