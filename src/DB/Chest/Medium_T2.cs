/*
 * Sets up the tier-2 medium chest with the "medium" model. The constructor fills the loot ranges,
 * GetOpeningTime fixes six hours, and the resource list uses the longer table that begins at tier
 * 2.
 */
using System.Collections.Generic;
using DB.Progress;
using DB.Boosters;//BoosterId


namespace DB.Chest
{
	public class Medium_T2 : Chest
	{
		/// <summary>
		/// Compared with Medium_T1, most ranges widen. resource_base drops from 45..75 to 35..75,
		/// and the booster and collection bounds rise, for example normal boosters from 35..65 to
		/// 45..85.
		/// </summary>
		public Medium_T2(int seed) : base(ChestType.medium, seed)
		{
			this.chestModel = "medium";
			// General
			this.content.goldMin = 4;
			this.content.goldMax = 9;



			this.content.silverMin = 5000;
			this.content.silverMax = 9000;

			// Resources
			this.content.resource_add_min = 20;
			this.content.resource_add_max = 55;
			this.content.resource_base_min = 35;
			this.content.resource_base_max = 75;

			// Booster
			this.content.booster_normal_min = 45;
			this.content.booster_normal_max = 85;

			this.content.booster_special_min = 30;
			this.content.booster_special_max = 55;

			this.content.booster_legenadry_min = 15;
			this.content.booster_legenadry_max = 35;

			this.content.collection_min = 25;
			this.content.collection_max = 45;
		}
		/// <summary>
		/// 21600 s, half the huge chests' 43200 s.
		/// </summary>
		public override int GetOpeningTime() { return 3600 * 6; }



		/// <summary>
		/// Eleven rows with the same numbers as Free_T2's list, including lubricate and rubber at
		/// 70.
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
