/*
 * Pairs a resource or booster id with a weight that IWeightItem.GetWeight returns.
 */
namespace DB.Chest
{
	public struct ResourceWeightData : IWeightItem
	{
		public readonly ResourceID id;
		public readonly int        weight;

		public ResourceWeightData(ResourceID id, int weight)
		{
			this.weight = weight;
			this.id = id;
		}

		/// <summary>
		/// For example, with threshold 100 and a resource count of 100, the weight is weightLess.
		/// With a count of 101, it is weightGreater.
		/// </summary>
		public ResourceWeightData(ResourceID id, int threshold, int weightLess, int weightGreater)
		{
			weight = Resource.GetResource(id).count <= threshold ? weightLess : weightGreater;
			this.id = id;
		}

		public int GetWeight() { return weight; }
	}

	public struct BoosterWeightData : IWeightItem
	{
		public readonly Boosters.BoosterId id;
		public readonly int        weight;

		public BoosterWeightData(Boosters.BoosterId id, int weight)
		{
			this.weight = weight;
			this.id = id;
		}

		public int GetWeight() { return weight; }
	}
}
