/*
 * Wraps a reward list that is already built as a chest of type custom with seed 0. CreateContent
 * returns that same list instead of rolling loot, and every resource and booster list it offers is
 * empty.
 */
using System.Collections.Generic;
using DB.Progress;

namespace DB.Chest
{
	public class CustomCards : Chest
	{
		List<ProgressReward> preparedCards = null;

		public CustomCards(List<ProgressReward> preparedCards, string model) : base(ChestType.custom, 0)
		{
			this.chestModel = model;
			this.preparedCards = preparedCards;
		}

		public override List<ProgressReward> CreateContent()
		{
			return preparedCards;
		}

		public override List<ResourceWeightData> GetResourcesList()
		{
			return new List<ResourceWeightData>(10){
			};
		}

		public override List<BoosterWeightData> GetBoostersList_T1()
		{
			return new List<BoosterWeightData>{
			};
		}
		public override List<BoosterWeightData> GetBoostersList_T2()
		{
			return new List<BoosterWeightData>{
			};
		}
	}
}
