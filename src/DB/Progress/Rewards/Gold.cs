/*
 * Gold reward: applying it adds the count to the player's gold. AddToRouletteList offers five
 * packs from 5 to 500 gold, and the second weight falls as the pack grows, down to 25 for 500
 * gold.
 */
using System.Collections.Generic;
using DB.Roulette;
using LanteTra;

namespace DB.Progress.Rewards
{
	public class Gold : ProgressReward
	{
		public Gold(int count) : base(count, RewardType.gold)
		{
		}

		public override void ApplayReward()
		{
			PlayerState.AddGold(count);
		}

		public override string hintText
		{
			get
			{
				return Localization.GetString("card.type.gold");
			}
		}

		public static void AddToRouletteList(List<RandomStruct> resultList)
		{
			resultList.Add(new RandomStruct(new Gold(5), 700 * 2, 700));
			resultList.Add(new RandomStruct(new Gold(10), 700 * 2, WeightReward.Lerp(700, 100, 0.8f)));
			resultList.Add(new RandomStruct(new Gold(15), 700, 100));
			resultList.Add(new RandomStruct(new Gold(100), 700, WeightReward.Lerp(100, 25, 0.5f)));
			resultList.Add(new RandomStruct(new Gold(500), 700, 25));
		}
	}
}
