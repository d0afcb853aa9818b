/*
 * Sets up the tier-2 epic shop chest with the "shop_epic" model. The constructor fills much larger
 * loot ranges than any slot chest, and GetPrice returns a fixed price. GetOpeningTime is not
 * overridden, so it comes from Chest.
 */
using System.Collections.Generic;
using DB.Progress;
using DB.Boosters;//BoosterId


namespace DB.Chest
{
	public class Shop_Epic_T2 : Chest
	{
		/// <summary>
		/// Gold is 0..0, so this chest gives no gold. Silver, resources, boosters and collections
		/// are each in the hundreds or more, for example silver 120000..198000.
		/// </summary>
		public Shop_Epic_T2(int seed) : base(ChestType.shop_epic, seed)
		{
			this.chestModel = "shop_epic";

			// General
			this.content.goldMin = 0;
			this.content.goldMax = 0;

			this.content.silverMin = 120000;
			this.content.silverMax = 198000;

			// Resources
			this.content.resource_add_min = 560;
			this.content.resource_add_max = 880;
			this.content.resource_base_min = 2280;
			this.content.resource_base_max = 3360;

			// Booster
			this.content.booster_normal_min = 780;
			this.content.booster_normal_max = 1260;

			this.content.booster_special_min = 480;
			this.content.booster_special_max = 1020;

			this.content.booster_legenadry_min = 300;
			this.content.booster_legenadry_max = 540;

			this.content.collection_min = 900;
			this.content.collection_max = 1425;
		}

		/// <summary>
		/// Fixed at 3900, the same for every seed.
		/// </summary>
		public override int GetPrice()
		{
			return 3900;
		}

		/// <summary>
		/// Eleven rows with the same numbers as Free_T2's and Medium_T2's lists, including pipe x1
		/// at 80 and 25.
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
