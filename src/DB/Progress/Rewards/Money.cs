/*
 * Silver reward: applying it adds the count to the player's silver under the in_quest currency
 * stream. Its roulette entries run from 2500 to 100000 silver, with the second weight dropping
 * from 2800 for the smallest pack to a lerp between 100 and 25 for the largest.
 */
using System.Collections.Generic;
using DB.Roulette;
using LanteTra;

namespace DB.Progress.Rewards
{
	public class Money : ProgressReward
	{
		public Money(int count) : base(count, RewardType.silver)
		{
		}

		public override void ApplayReward()
		{
			PlayerState.AddSilver(count, CurrencyStream.in_quest);
		}

		public override string hintText
		{
			get
			{
				return Localization.GetString("card.type.silver");
			}
		}

		public static void AddToRouletteList(List<RandomStruct> resultList)
		{
			resultList.Add(new RandomStruct(new Money(2500), 700*2, 700*2*2));
			resultList.Add(new RandomStruct(new Money(5000), WeightReward.Lerp(700*2, 700, 0.2f), 700*2));
			resultList.Add(new RandomStruct(new Money(10000), 700, 700));
			resultList.Add(new RandomStruct(new Money(50000), 700, 100));
			resultList.Add(new RandomStruct(new Money(100000), 700, WeightReward.Lerp(100, 25, 0.5f)));
		}
	}
}
