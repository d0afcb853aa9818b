/*
 * Holds one weighted random reward: the reward itself, its flags, its weight, its minimum ladder
 * level and an optional condition, all filled from JSON.
 */
using System.Collections.Generic;
using DB.Conditions;
using DB.Progress;
using LanteTra.Common;

namespace DB.Activty
{
	public struct RandomRewardsDescription
	{
		public ProgressReward reward;
		public int flags;
		public int weight;
		public int ladderLevel;
		public Condition condition;

		public void ParseJSON(Dictionary<string, object> root)
		{
			reward = ProgressReward.Create((RewardType)root.GetInt("type", 0), root.GetInt("count", 0), root.GetInt("param", 0));
			weight = root.GetInt("weight", 0);
			flags = root.GetInt("flags", 0);
			// The "minLadder" key fills ladderLevel.
			ladderLevel = root.GetInt("minLadder", 0);
			Dictionary<string, object> json = root.GetJSON("condition", -1);
			// If there is no "condition" object, the condition field keeps its earlier value.
			if (json != null)
			{
				condition = Condition.ParceJSON(json);
			}
		}
	}
}
