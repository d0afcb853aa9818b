/*
 * Sets up the tier-1 huge chest with the "huge" model. It has fixed loot ranges, a twelve-hour
 * opening time and a short resource list.
 */
using System.Collections.Generic;
using DB.Progress;
using DB.Boosters;//BoosterId


namespace DB.Chest
{
	public class Huge_T1 : Chest
	{
		public Huge_T1(int seed) : base(ChestType.huge, seed)
		{
			this.chestModel = "huge";

			// General
			this.content.goldMin = 15;
			this.content.goldMax = 30;



			this.content.silverMin = 10000;
			this.content.silverMax = 20000;

			// Resources
			this.content.resource_add_min = 55;
			this.content.resource_add_max = 95;
			this.content.resource_base_min = 90;
			this.content.resource_base_max = 150;

			// Booster
			this.content.booster_normal_min = 0;
			this.content.booster_normal_max = 0;

			this.content.booster_special_min = 90;
			this.content.booster_special_max = 125;

			this.content.booster_legenadry_min = 40;
			this.content.booster_legenadry_max = 65;

			this.content.collection_min = 60;
			this.content.collection_max = 85;
		}
		/// <summary>
		/// 3600 * 12 = 43200 s. BeginOpening sets the timer to now + 43199. Right after that,
		/// openingPrice is 20 + 43199 / 300 = 163, and advertisementBonus hits its 90-minute cap.
		/// </summary>
		public override int GetOpeningTime() { return 3600 * 12; }


		/// <summary>
		/// The same six two-argument rows as Medium_T1. Plastic and chip carry 100, bolt and cogs
		/// 75, and lubricate and rubber 25.
		/// </summary>
		public override List<ResourceWeightData> GetResourcesList()
		{
			return new List<ResourceWeightData>(10){
				new ResourceWeightData(ResourceID.plastic, 100),
				new ResourceWeightData(ResourceID.chip, 100),

				new ResourceWeightData(ResourceID.lubricate, 25),
				new ResourceWeightData(ResourceID.rubber, 25),
				new ResourceWeightData(ResourceID.bolt, 75),
				new ResourceWeightData(ResourceID.cogs, 75),
			};
		}
	}
}
