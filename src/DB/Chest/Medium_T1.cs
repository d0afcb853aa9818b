/*
 * Sets up the tier-1 medium chest with the "medium" model. It has fixed loot ranges, a six-hour
 * opening time and a short resource list.
 */
using System.Collections.Generic;
using DB.Progress;
using DB.Boosters;//BoosterId


namespace DB.Chest
{
	public class Medium_T1 : Chest
	{
		/// <summary>
		/// Unlike the huge tiers, normal boosters have a real range here, 35..65, alongside the
		/// special and legendary ones.
		/// </summary>
		public Medium_T1(int seed) : base(ChestType.medium, seed)
		{
			this.chestModel = "medium";

			// General
			this.content.goldMin = 3;
			this.content.goldMax = 7;



			this.content.silverMin = 4000;
			this.content.silverMax = 8000;

			// Resources
			this.content.resource_add_min = 20;
			this.content.resource_add_max = 45;
			this.content.resource_base_min = 45;
			this.content.resource_base_max = 75;

			// Booster
			this.content.booster_normal_min = 35;
			this.content.booster_normal_max = 65;

			this.content.booster_special_min = 25;
			this.content.booster_special_max = 43;

			this.content.booster_legenadry_min = 10;
			this.content.booster_legenadry_max = 23;

			this.content.collection_min = 15;
			this.content.collection_max = 35;
		}
		/// <summary>
		/// 3600 * 6 = 21600 s. Right after BeginOpening, openingPrice is 20 + 21599 / 300 = 91.
		/// advertisementBonus computes 359 * 0.29 + 0.5, about 104, which is cut to 90.
		/// </summary>
		public override int GetOpeningTime() { return 3600 * 6; }



		/// <summary>
		/// The same six two-argument rows as Huge_T1.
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
