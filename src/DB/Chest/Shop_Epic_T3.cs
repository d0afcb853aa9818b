/*
 * Sets up the tier-3 epic shop chest with the "shop_epic" model. It has scaled-up loot ranges, a
 * fixed price of 4100 and a thirteen-row resource list.
 */
using System.Collections.Generic;
using DB.Progress;
using DB.Boosters;//BoosterId

namespace DB.Chest
{
	public class Shop_Epic_T3 : Chest
	{
		/// <summary>
		/// Most ranges are Shop_Epic_T2's times 1.1: 2280 * 1.1 = 2508, 780 * 1.1 = 858 and 900 *
		/// 1.1 = 990. Silver's 218000 is near 198000 * 1.1 = 217800. resource_add stays at
		/// 560..880.
		/// </summary>
		public Shop_Epic_T3(int seed) : base(ChestType.shop_epic, seed)
		{
			this.chestModel = "shop_epic";

			// General
			this.content.goldMin = 0;
			this.content.goldMax = 0;



			this.content.silverMin = 132000;
			this.content.silverMax = 218000;

			// Resources
			this.content.resource_add_min = 560;
			this.content.resource_add_max = 880;
			this.content.resource_base_min = 2508;
			this.content.resource_base_max = 3696;

			// Booster
			this.content.booster_normal_min = 858;
			this.content.booster_normal_max = 1386;

			this.content.booster_special_min = 528;
			this.content.booster_special_max = 1122;

			this.content.booster_legenadry_min = 330;
			this.content.booster_legenadry_max = 594;

			this.content.collection_min = 990;
			this.content.collection_max = 1567;
		}

		/// <summary>
		/// 4100, 200 more than Shop_Epic_T2.
		/// </summary>
		public override int GetPrice()
		{
			return 4100;
		}

		/// <summary>
		/// Thirteen rows. Carbone x2 and nozzle at 60 are added to Shop_Epic_T2's eleven, and
		/// carbone is listed before lubricate.
		/// </summary>
		public override List<ResourceWeightData> GetResourcesList()
		{
			return new List<ResourceWeightData>(10){
				//Пластик х2	200	100
				new ResourceWeightData(ResourceID.plastic, 2, 200, 100),
				//Микрочип х2	200	100
				new ResourceWeightData(ResourceID.chip, 2, 200, 100),
				//Карбон х2	70	25
				new ResourceWeightData(ResourceID.carbone, 2, 70, 25),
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
				//Сопло	60	-		
				new ResourceWeightData(ResourceID.nozzle, 60),
				//Топливопровод	80	25 (from 40 to 25)		
				new ResourceWeightData(ResourceID.pipe, 1, 80, 25),
			};
		}
	}
}
