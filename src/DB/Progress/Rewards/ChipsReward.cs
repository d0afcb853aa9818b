/*
 * Chip reward: applying it adds the count to the roulette chip balance, and its hint is the
 * localized chip name.
 */
using System.Collections.Generic;
using DB.Roulette;
using LanteTra;

namespace DB.Progress.Rewards
{
	public class ChipsReward : ProgressReward
	{
		public ChipsReward(int count) : base(count, RewardType.chips)
		{
		}

		public override void ApplayReward()
		{
			DB.GUI.Roulette.RouletteDataManager.AddChips(count);
		}

		public override string hintText
		{
			get
			{
				return Localization.GetString("chips.name");
			}
		}

		/// <summary>
		/// Offers packs of 1, 3 and 5 chips; the larger packs get lower second weights of 1400, 700
		/// and 100.
		/// </summary>
		public static void AddToRouletteList(List<RandomStruct> resultList)
		{
			resultList.Add(new RandomStruct(new ChipsReward(1), 700 * 2, 700 * 2));
			resultList.Add(new RandomStruct(new ChipsReward(3), 700 * 2, 700));
			resultList.Add(new RandomStruct(new ChipsReward(5), 700, 100));
		}
	}
}
