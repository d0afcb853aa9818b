using System.Collections.Generic;
using DB.Progress;
using DB.Boosters;//BoosterId


namespace DB.Chest
{
	/// <summary>
	/// The smallest free chest. It does not override GetOpeningTime, so it uses the base opening
	/// time.
	/// </summary>
	public class Free_T1 : Chest
	{
		public Free_T1(int seed) : base(ChestType.free, seed)
		{
			this.chestModel = "small";

			// General
			this.content.goldMin = 1;
			this.content.goldMax = 3;


			this.content.silverMin = 3000;
			this.content.silverMax = 5000;

			// Resources
			this.content.resource_add_min = 5;
			this.content.resource_add_max = 23;
			this.content.resource_base_min = 17;
			this.content.resource_base_max = 37;

			// Booster
			this.content.booster_normal_min = 10;
			this.content.booster_normal_max = 35;

			this.content.booster_special_min = 5;
			this.content.booster_special_max = 17;

			// With the minimum and maximum both 0, no legendary boosters are given at this tier.
			this.content.booster_legenadry_min = 0;
			this.content.booster_legenadry_max = 0;

			this.content.collection_min = 5;
			this.content.collection_max = 17;
		}


		public override List<ResourceWeightData> GetResourcesList()
		{
			var list = new List<ResourceWeightData>(10){
				new ResourceWeightData(ResourceID.plastic, 100),
				new ResourceWeightData(ResourceID.chip, 100),

				new ResourceWeightData(ResourceID.lubricate, 25),
				new ResourceWeightData(ResourceID.rubber, 25),
			};

			// Bolt and cogs join the pool only while this progress flag is set. Without it, the
			// weights total 250 and plastic has a 40% share. With it, the total is 400 and plastic
			// falls to 25%.
			if (GameProgress.GetFlag(ProgressFlag.__Legacy__partition_available_upgrade_styling_wheels))
			{
				list.Add(new ResourceWeightData(ResourceID.bolt, 75));
				list.Add(new ResourceWeightData(ResourceID.cogs, 75));
			}

			return list;
		}


		public override List<BoosterWeightData> GetBoostersList_T1()
		{
			// These weights total 500, so the sport fuel booster at 200 is picked 40% of the time
			// and each of the others 20%.
			return new List<BoosterWeightData> {

				// поверхность
				//поджимной ремень 20 %, 
				//100% дополнительный жетон 
				new BoosterWeightData(BoosterId.car_preheat_T1, 100),
					
				//спорт. амортизаторы 40%, 
				//допы к концу сезона 
				new BoosterWeightData(BoosterId.car_sport_fuel_T1, 200),

				//Детка 20%,
				//допы к концу сезона + еще 10% если в топ 2 и выше
				new BoosterWeightData(BoosterId.pers_reaction_T1, 100),

				//Спонсорский договор
				//+1 сет = 6 карт
				new BoosterWeightData(BoosterId.economy_sponsor, 100),
			};
		}

		public override List<BoosterWeightData> GetBoostersList_T2()
		{
			// These weights total 800, so the economy card at 300 takes 37.5% and each weight of
			// 100 takes 12.5%.
			return new List<BoosterWeightData> {
					//карта экономии 
					//+1 сет = 6 карт
					new BoosterWeightData(BoosterId.economy_card_T1, 300),
					
					//поверхность
					//поджимной ремень 25 %, 
					//100% дополнительный жетон 
					new BoosterWeightData(BoosterId.car_preheat_T2, 100),
					//спорт. амортизаторы 50%, 
					//допы к концу сезона 
					new BoosterWeightData(BoosterId.car_sport_fuel_T2, 200),

					//Детка 20%,
					//допы к концу сезона + еще 10% если в топ 2 и выше
					new BoosterWeightData(BoosterId.pers_reaction_T2, 100),
					//доступ к слоту лут прогресса
					new BoosterWeightData(BoosterId.economy_reward_processing_T2, 100),
			};
		}
	}
}
