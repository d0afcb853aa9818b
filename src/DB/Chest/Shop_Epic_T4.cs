/*
 * Sets up the tier-4 epic shop chest, the top of the "shop_epic" line. It has the highest shop
 * loot ranges, a fixed price of 4200 and a thirteen-row resource list.
 */
using System.Collections.Generic;
using DB.Progress;
using DB.Boosters;//BoosterId


namespace DB.Chest
{
	public class Shop_Epic_T4 : Chest
	{
		/// <summary>
		/// Each booster bound is Shop_Epic_T3's plus 100, for example 858 becomes 958 and 528
		/// becomes 628. Silver moves from 132000..218000 to 182000..258000.
		/// </summary>
		public Shop_Epic_T4(int seed) : base(ChestType.shop_epic, seed)
		{
			this.chestModel = "shop_epic";

			// General
			this.content.goldMin = 0;
			this.content.goldMax = 0;



			this.content.silverMin = 182000;
			this.content.silverMax = 258000;

			// Resources
			this.content.resource_add_min = 620;
			this.content.resource_add_max = 980;
			this.content.resource_base_min = 2908;
			this.content.resource_base_max = 4296;

			// Booster
			this.content.booster_normal_min = 958;
			this.content.booster_normal_max = 1486;

			this.content.booster_special_min = 628;
			this.content.booster_special_max = 1222;

			this.content.booster_legenadry_min = 430;
			this.content.booster_legenadry_max = 694;

			this.content.collection_min = 1090;
			this.content.collection_max = 1867;
		}

		/// <summary>
		/// 4200, only 100 above Shop_Epic_T3.
		/// </summary>
		public override int GetPrice()
		{
			return 4200;
		}

		/// <summary>
		/// Thirteen rows but no valve row. Carbone x4 and titanium x4 are added, nozzle falls to
		/// 15, and pipe falls to 40 and 25, against 60 and 80 in Shop_Epic_T3.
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
				//Карбон х4	80	30
				new ResourceWeightData(ResourceID.carbone, 4, 80, 30),
				//Титан х4	85	30
				new ResourceWeightData(ResourceID.titanium, 4, 85, 30),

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
				//Сопло	15	-		
				new ResourceWeightData(ResourceID.nozzle, 15),
				//Топливопровод	40	25 (from 30 to 25)		
				new ResourceWeightData(ResourceID.pipe, 1, 40, 25),
			};
		}
	}
}
