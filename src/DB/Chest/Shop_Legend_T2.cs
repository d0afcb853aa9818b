/*
 * Sets up the tier-2 legendary shop chest with the "shop_legendary" model. Its ranges are fixed
 * fractions of Shop_Epic_T2's, its price is fixed at 1500, and the opening time comes from Chest
 * because it is not overridden.
 */
using System.Collections.Generic;
using DB.Progress;
using DB.Boosters;//BoosterId


namespace DB.Chest
{
	public class Shop_Legend_T2 : Chest
	{
		/// <summary>
		/// Silver, resource_base, booster and collection bounds are one third of Shop_Epic_T2's:
		/// 120000 / 3 = 40000, 2280 / 3 = 760 and 1425 / 3 = 475. resource_add is half, 560 / 2 =
		/// 280, and gold is 0..0.
		/// </summary>
		public Shop_Legend_T2(int seed) : base(ChestType.shop_legend, seed)
		{
			this.chestModel = "shop_legendary";

			// General
			this.content.goldMin = 0;
			this.content.goldMax = 0;



			this.content.silverMin = 40000;
			this.content.silverMax = 66000;

			// Resources
			this.content.resource_add_min = 280;
			this.content.resource_add_max = 440;
			this.content.resource_base_min = 760;
			this.content.resource_base_max = 1120;

			// Booster
			this.content.booster_normal_min = 260;
			this.content.booster_normal_max = 420;

			this.content.booster_special_min = 160;
			this.content.booster_special_max = 340;

			this.content.booster_legenadry_min = 100;
			this.content.booster_legenadry_max = 180;

			this.content.collection_min = 300;
			this.content.collection_max = 475;
		}

		/// <summary>
		/// 1500 against Shop_Epic_T2's 3900, a smaller reduction than the one-third loot ranges.
		/// </summary>
		public override int GetPrice()
		{
			return 1500;
		}

		/// <summary>
		/// The same eleven rows and numbers as Shop_Epic_T2, so only the amounts differ between the
		/// two shop chests, not the resource list.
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
