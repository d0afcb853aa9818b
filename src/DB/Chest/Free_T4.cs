/*
 * Sets up the tier-4 free chest, the top of the small-model free line. The constructor fills the
 * loot ranges, and only the resource list is overridden, so the opening time and booster lists
 * come from Chest.
 */
using System.Collections.Generic;
using DB.Progress;
using DB.Boosters;//BoosterId

namespace DB.Chest
{
	public class Free_T4 : Chest
	{
		/// <summary>
		/// Compared with Free_T3, resource_add stays at 30..52 while every other range rises. For
		/// example, gold goes from 2..5 to 2..6 and legendary boosters from 7..18 to 9..23.
		/// </summary>
		public Free_T4(int seed) : base(ChestType.free, seed)
		{
			this.chestModel = "small";

			// General
			this.content.goldMin = 2;
			this.content.goldMax = 6;


			this.content.silverMin = 6000;
			this.content.silverMax = 9000;

			// Resources
			this.content.resource_add_min = 30;
			this.content.resource_add_max = 52;
			this.content.resource_base_min = 35;
			this.content.resource_base_max = 68;

			// Booster
			this.content.booster_normal_min = 23;
			this.content.booster_normal_max = 51;

			this.content.booster_special_min = 15;
			this.content.booster_special_max = 31;

			this.content.booster_legenadry_min = 9;
			this.content.booster_legenadry_max = 23;

			this.content.collection_min = 11;
			this.content.collection_max = 28;
		}


		/// <summary>
		/// Thirteen rows: Free_T3's twelve plus titanium x4 at 80 and 40. Carbone is raised from 70
		/// to 80 here.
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
				//Карбон х4	80	40
				new ResourceWeightData(ResourceID.carbone, 4, 80, 40),
				//Титан х4	80	40
				new ResourceWeightData(ResourceID.titanium, 4, 80, 40),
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
