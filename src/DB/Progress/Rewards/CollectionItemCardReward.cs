/*
 * Collection card reward: applying it increments the chosen collection item by the count, recorded
 * with the roulette source, and saves game progress right away. AddToRouletteList adds four card
 * entries, each with a randomly picked item.
 */
using DB.Progress.Collections;
using System.Collections.Generic;
using LanteTra;
using DB.Roulette;

namespace DB.Progress.Rewards
{
	public class CollectionItemCardReward : ProgressReward
	{
		public CollectionItemID item;

        public CollectionItemCardReward(CollectionItemID item, int count) : base(count, RewardType.collection)
		{
			this.item = item;
		}

		public override void ApplayReward()
		{
			// Saving right after the increment stores the new card count without waiting for
			// another save.
			DB.Progress.Collections.Storage.GetItems(item).Increment(count, ResourceSource.roulette);
			GameProgress.Save();
		}

		public override string hintText
		{
			get
			{
				return Localization.GetString("collection.name." + (int)item);
			}
		}

		public static void AddToRouletteList(List<RandomStruct> resultList)
		{
			// Each of the four entries below picks its item independently, so the same item can
			// appear more than once.
			List<CollectionItemID> idList = new List<CollectionItemID>
			{
				CollectionItemID.paints,
				CollectionItemID.styling,
				CollectionItemID.wheels,
				CollectionItemID.vinyls,
			};
			int rnd = UnityEngine.Random.Range(0, idList.Count);
			// Random.Range with ints excludes the upper bound, so these two smaller entries give 1
			// or 2 cards and the two larger ones give 5 to 9.
			resultList.Add(new RandomStruct(new CollectionItemCardReward(idList[rnd], UnityEngine.Random.Range(1,3)), 700 * 2, WeightReward.Lerp(700 * 2, 700, 0.1f)));

			rnd = UnityEngine.Random.Range(0, idList.Count);
			resultList.Add(new RandomStruct(new CollectionItemCardReward(idList[rnd], UnityEngine.Random.Range(1,3)), 700 * 2, WeightReward.Lerp(700 * 2, 700, 0.1f)));

			rnd = UnityEngine.Random.Range(0, idList.Count);
			resultList.Add(new RandomStruct(new CollectionItemCardReward(idList[rnd], UnityEngine.Random.Range(5,10)), 700, WeightReward.Lerp(700, 100, 0.1f)));

			rnd = UnityEngine.Random.Range(0, idList.Count);
			resultList.Add(new RandomStruct(new CollectionItemCardReward(idList[rnd], UnityEngine.Random.Range(5,10)), 700, WeightReward.Lerp(700, 100, 0.1f)));
		}
	}
}
