/*
 * Resource reward and its roulette entries. AddToRouletteList builds a weighted pool of resources,
 * lowering each weight as the player's stock of that resource grows. It then draws four entries
 * from the pool through GetRandom: two with a small count range and two with a large one. Range
 * gives an inclusive random count, and ApplayReward adds the count to the resource under the quest
 * source.
 */
using System.Collections.Generic;
using UnityEngine;
using DB.Roulette;
using DB.GUI.Roulette;
using LanteTra;
using DB.Activty;

namespace DB.Progress.Rewards
{
	public class Resources : ProgressReward
	{
		public readonly ResourceID resource;

		public Resources(ResourceID resource, int count = 1) : base(count, RewardType.resource)
		{
			this.resource = resource;
		}

		public override void ApplayReward()
		{
			Resource.GetResource(resource).AddCount(count, ResourceSource.quest);
		}

		public override string hintText
		{
			get
			{
				return Localization.GetString("resource.name." + (int) resource);
			}
		}

		/// <summary>
		/// An inclusive integer range. random adds one to max because Unity's integer Random.Range
		/// excludes its upper bound, so Range(1, 3) yields 1, 2 or 3.
		/// </summary>
		public struct Range
		{
			public int min, max;

			public Range(int min, int max)
			{
				this.min = min;
				this.max = max;
			}

			public int random
			{
				get
				{
					return Random.Range(min, max + 1);
				}
			}
		}

		/// <summary>
		/// A pool entry: the draw weight, plus the count range used for the small entries
		/// (countPoor) and for the large ones (countReach).
		/// </summary>
		struct ResourcesWeight
		{
			public readonly ResourceID id;
			public int weight;
			public Range countPoor;
			public Range countReach;
			public ResourcesWeight(ResourceID id, int weight, Range countPoor, Range countReach)
			{
				this.id = id;
				this.weight = weight;
				this.countPoor = countPoor;
				this.countReach = countReach;
			}
		}

		/// <summary>
		/// Picks a weight from the current stock: at or above the high threshold the low weight, at
		/// or above the low threshold the middle weight, otherwise the best weight. For aluminium
		/// with thresholds 4 and 6, a stock of 5 gives 250, a stock of 2 gives 300 and a stock of 7
		/// gives 200.
		/// </summary>
		public static int ConditionResources(ResourceID id, int lowThreshold, int hightThreshold, int bestWeight, int middleWeight, int lowWeight)
		{
			return Resource.GetResource(id).count >= hightThreshold ? lowWeight : Resource.GetResource(id).count >= lowThreshold ? middleWeight : bestWeight;
		}

		public static void AddToRouletteList(List<RandomStruct> resultList)
		{
			var listWeight = new List<ResourcesWeight>();
			// Six resources always enter the pool, so it is never empty when GetRandom runs.
			// Carbone, bolt, wire and spring are added only when their conditions hold.
			int weight = ConditionResources(ResourceID.aluminium, 4, 6, 300, 250, 200);
			listWeight.Add(new ResourcesWeight(ResourceID.aluminium, weight, new Range(1, 3), new Range(4, 8)));

            weight = ConditionResources(ResourceID.metall, 4, 6, 300, 250, 200);
            listWeight.Add(new ResourcesWeight(ResourceID.metall, weight, new Range(1, 3), new Range(4, 8)));

            weight = ConditionResources(ResourceID.plastic, 3, 6, 110, 100, 80);
            listWeight.Add(new ResourcesWeight(ResourceID.plastic, weight, new Range(1, 2), new Range(3, 4)));

            weight = ConditionResources(ResourceID.rubber, 3, 6, 90, 70, 50);
            listWeight.Add(new ResourcesWeight(ResourceID.rubber, weight, new Range(1, 1), new Range(2, 3)));

            // Carbone enters the pool once three or more regions are open.
            if (Region.regionsOpened >= 3)
            {
                weight = ConditionResources(ResourceID.carbone, 3, 6, 110, 100, 80);
                listWeight.Add(new ResourcesWeight(ResourceID.carbone, weight, new Range(1, 2), new Range(3, 4)));
            }

            weight = ConditionResources(ResourceID.lubricate, 3, 6, 90, 70, 50);
            listWeight.Add(new ResourcesWeight(ResourceID.lubricate, weight, new Range(1, 1), new Range(2, 3)));

            weight = ConditionResources(ResourceID.chip, 3, 6, 60, 40, 30);
            listWeight.Add(new ResourcesWeight(ResourceID.chip, weight, new Range(1, 1), new Range(2, 3)));

			// Bolt, wire and spring join the pool only once the player's resource is marked
			// opened.
			if (Resource.GetResource(ResourceID.bolt).opened)
			{
				weight = ConditionResources(ResourceID.bolt, 3, 6, 110, 100, 80);
				listWeight.Add(new ResourcesWeight(ResourceID.bolt, weight, new Range(1, 2), new Range(3, 4)));
			}

            if (Resource.GetResource(ResourceID.wire).opened)
            {
                weight = ConditionResources(ResourceID.wire, 3, 6, 90, 70, 50);
                listWeight.Add(new ResourcesWeight(ResourceID.wire, weight, new Range(1, 2), new Range(3, 4)));
            }

            if (Resource.GetResource(ResourceID.spring).opened)
            {
                weight = ConditionResources(ResourceID.spring, 3, 6, 100, 90, 70);
                listWeight.Add(new ResourcesWeight(ResourceID.spring, weight, new Range(1, 1), new Range(2, 3)));
            }

            // Each draw is independent, so the same resource can fill several of the four entries.
            var result = GetRandom(listWeight);
			resultList.Add(new RandomStruct(new Resources(result.id, result.countPoor.random),
				700*2, WeightReward.Lerp(700*2, 700, 0.1f)));

			result = GetRandom(listWeight);
            resultList.Add(new RandomStruct(new Resources(result.id, result.countPoor.random),
				700*2, WeightReward.Lerp(700*2, 700, 0.1f)));

			result = GetRandom(listWeight);
            resultList.Add(new RandomStruct(new Resources(result.id, result.countReach.random),
				700, WeightReward.Lerp(700, 100, 0.1f)));

			result = GetRandom(listWeight);
            resultList.Add(new RandomStruct(new Resources(result.id, result.countReach.random),
				700, WeightReward.Lerp(700, 100, 0.1f)));
		}

		/// <summary>
		/// Rolls an integer from 0 to the total weight minus one, then subtracts entry weights in
		/// list order and returns the first entry at which the remainder reaches zero or below.
		/// With weights 300 and 250, a roll of 420 leaves 120 after the first entry and -130 after
		/// the second, so the second entry is returned.
		/// </summary>
		static ResourcesWeight GetRandom(List<ResourcesWeight> listWeight)
		{
			int countWeight = 0;
            foreach (var item in listWeight)
            {
				countWeight += item.weight;
            }

			countWeight = UnityEngine.Random.Range(0, countWeight);
            foreach (var item in listWeight)
			{
				countWeight -= item.weight;
                if (countWeight <= 0)
                {
                    return item;
                }
            }

			// Reached only if the roll outlasts every weight, in which case the first entry is
			// returned; an empty list would throw here.
			return listWeight[0];
		}
	}
}
