/*
 * Sets up the tier-2 free chest. The constructor fixes the "small" model and the min/max ranges
 * for gold, silver, resources, boosters and collections. Only the resource list is overridden, so
 * the opening time and both booster lists come from Chest.
 */
using System.Collections.Generic;
using DB.Progress;
using DB.Boosters;//BoosterId


namespace DB.Chest
{
	public class Free_T2 : Chest
	{
		/// <summary>
		/// Every range is higher than in Free_T1. Legendary boosters go from 0..0 to 4..13, and
		/// silver moves from 3000..5000 to 4000..6000.
		/// </summary>
		public Free_T2(int seed) : base(ChestType.free, seed)
		{
			this.chestModel = "small";

			// General
			this.content.goldMin = 1;
			this.content.goldMax = 4;


			this.content.silverMin = 4000;
			this.content.silverMax = 6000;

			// Resources
			this.content.resource_add_min = 20;
			this.content.resource_add_max = 42;
			this.content.resource_base_min = 25;
			this.content.resource_base_max = 43;

			// Booster
			this.content.booster_normal_min = 15;
			this.content.booster_normal_max = 41;

			this.content.booster_special_min = 8;
			this.content.booster_special_max = 22;

			this.content.booster_legenadry_min = 4;
			this.content.booster_legenadry_max = 13;

			this.content.collection_min = 8;
			this.content.collection_max = 16;
		}


		/// <summary>
		/// Eleven rows. In each four-argument row the second argument matches the xN in the row's
		/// comment, and the third matches the comment's first number. Unlike Free_T1, no row
		/// depends on a progress flag.
		/// </summary>
		public override List<ResourceWeightData> GetResourcesList()
		{
			return new List<ResourceWeightData>(10){
				//Пластик х2	200	100
				new ResourceWeightData(ResourceID.plastic, 2, 200, 100),
				//Микрочип х2	200	100
				new ResourceWeightData(ResourceID.chip, 2, 200, 100),
				//Лубрикант x2	70	25
				new ResourceWeightData(ResourceID.lubricate, 2, 70, 25),
				//Резина x3 в банке	70	40
				new ResourceWeightData(ResourceID.rubber, 3, 70, 40),
				//Вентиль	50	-		
				new ResourceWeightData(ResourceID.valve, 50),
				//Карбюраторный болт	75	-		
				new ResourceWeightData(ResourceID.bolt, 75),
				//Зубчатые колёса	50	-		(COGS!!)
				new ResourceWeightData(ResourceID.cogs, 50),
				//Хомут	70	-		
				new ResourceWeightData(ResourceID.clamp, 70),
				//Пружина	60	-		
				new ResourceWeightData(ResourceID.spring, 60),
				//Коса	60	-
				new ResourceWeightData(ResourceID.wire, 60),
				//Топливопровод	80	25 (from 40 to 25)		
				new ResourceWeightData(ResourceID.pipe, 1, 80, 25),
			};
		}
	}
}
