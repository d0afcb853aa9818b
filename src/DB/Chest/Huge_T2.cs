/*
 * Sets up the tier-2 huge chest with the "huge" model. The constructor fills the loot ranges,
 * GetOpeningTime fixes twelve hours, and the resource list switches to the longer four-argument
 * table used by the higher tiers.
 */
using System.Collections.Generic;
using DB.Progress;
using DB.Boosters;//BoosterId


namespace DB.Chest
{
	public class Huge_T2 : Chest
	{
		/// <summary>
		/// Compared with Huge_T1, gold goes from 15..30 to 20..40, and special boosters roughly
		/// double, from 90..125 to 180..225. Normal boosters stay at 0..0.
		/// </summary>
		public Huge_T2(int seed) : base(ChestType.huge, seed)
		{
			this.chestModel = "huge";

			// General
			this.content.goldMin = 20;
			this.content.goldMax = 40;



			this.content.silverMin = 15000;
			this.content.silverMax = 25000;

			// Resources
			this.content.resource_add_min = 115;
			this.content.resource_add_max = 165;
			this.content.resource_base_min = 110;
			this.content.resource_base_max = 195;

			// Booster
			this.content.booster_normal_min = 0;
			this.content.booster_normal_max = 0;

			this.content.booster_special_min = 180;
			this.content.booster_special_max = 225;

			this.content.booster_legenadry_min = 85;
			this.content.booster_legenadry_max = 135;

			this.content.collection_min = 70;
			this.content.collection_max = 95;
		}
		/// <summary>
		/// Returns 43200 s like Huge_T1, so a slot started now opens at now + 43199.
		/// </summary>
		public override int GetOpeningTime() { return 3600 * 12; }



		/// <summary>
		/// Eleven rows. In each four-argument row the second argument matches the xN in its
		/// comment. Lubricate and rubber carry 90 here, against 70 in the Free and Medium tier-2
		/// lists.
		/// </summary>
		public override List<ResourceWeightData> GetResourcesList()
		{
			return new List<ResourceWeightData>(10){
				//Пластик х2	200	100
				new ResourceWeightData(ResourceID.plastic, 2, 200, 100),
				//Микрочип х2	200	100
				new ResourceWeightData(ResourceID.chip, 2, 200, 100),
				//Лубрикант x2	90	25
				new ResourceWeightData(ResourceID.lubricate, 2, 90, 25),
				//Резина x3 в банке	90	35
				new ResourceWeightData(ResourceID.rubber, 3, 90, 35),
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
