/*
 * Fuel reward: applying it adds the count to the player's fuel. Its roulette entries are packs of
 * 2 and 6 fuel, and the larger pack has a lower second weight.
 */
using System.Collections.Generic;
using DB.Roulette;
using LanteTra;

namespace DB.Progress.Rewards
{
	public class Fuel : ProgressReward
	{
		public Fuel(int count) : base(count, RewardType.fuel)
		{
		}

		public override void ApplayReward()
		{
			PlayerState.AddFuel(count);
		}

		public override string hintText
		{
			get
			{
				return Localization.GetString("card.type.fuel");
			}
		}

		public static void AddToRouletteList(List<RandomStruct> resultList)
		{
			resultList.Add(new RandomStruct(new Fuel(2), 700 * 2, 700));
			resultList.Add(new RandomStruct(new Fuel(6), 700 * 2, WeightReward.Lerp(700, 100, 0.8f)));
		}
	}
}
