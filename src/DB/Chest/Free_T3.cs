/*
 * Sets up the tier-3 free chest with the "small" model. The constructor fills the loot ranges, and
 * the class overrides only the resource list, so the opening time and booster lists come from
 * Chest.
 */
using System.Collections.Generic;
using DB.Progress;
using DB.Boosters;//BoosterId

namespace DB.Chest
{
	public class Free_T3 : Chest
	{
		/// <summary>
		/// Each range is at least as high as in Free_T2. For example, gold goes from 1..4 to 2..5
		/// and silver from 4000..6000 to 5000..8000, and resource_add keeps the same 22-wide
		/// spread, 30..52.
		/// </summary>
		public Free_T3(int seed) : base(ChestType.free, seed)
		{
			this.chestModel = "small";

			// General
			this.content.goldMin = 2;
			this.content.goldMax = 5;


			this.content.silverMin = 5000;
			this.content.silverMax = 8000;

			// Resources
			this.content.resource_add_min = 30;
			this.content.resource_add_max = 52;
			this.content.resource_base_min = 25;
			this.content.resource_base_max = 63;

			// Booster
			this.content.booster_normal_min = 21;
			this.content.booster_normal_max = 41;

			this.content.booster_special_min = 12;
			this.content.booster_special_max = 28;

			this.content.booster_legenadry_min = 7;
			this.content.booster_legenadry_max = 18;

			this.content.collection_min = 9;
			this.content.collection_max = 22;
		}


		/// <summary>
		/// Twelve rows: Free_T2's eleven plus carbone x4 with 70 and 40. Its four-argument form
		/// matches the plastic and chip rows.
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
				//Карбон х4	70	40
				new ResourceWeightData(ResourceID.carbone, 4, 70, 40),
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
