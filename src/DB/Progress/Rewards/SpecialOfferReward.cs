/*
 * Shop special offer reward: applying it creates the shop action for its id and registers it,
 * logging an error and an issue metric if that fails. The constructor settles the id and the sale
 * amount. AddToRouletteList adds offers depending on the classes of the cars the player owns.
 */
using System.Collections.Generic;
using DB.PremiumShop.Actions;
using DB.Roulette;
using LanteTra;

namespace DB.Progress.Rewards
{
	public class SpecialOfferReward : ProgressReward
	{
		public readonly ShopActionID actionId;
		public readonly int saleAmount;
		
		public SpecialOfferReward(ShopActionID actionId) : base(0, RewardType.specialOffer)
		{
			this.actionId = actionId;
			// Only cars_sale_RegionC_50 is accepted as it is. Any other id logs a NotAllowedOffer
			// issue with the offer number and is replaced by cars_sale_RegionC_50, so saleAmount
			// is 50 in every case.
			switch(actionId)
			{
				case ShopActionID.cars_sale_RegionC_50:
				{
					saleAmount = 50; 
					break; 
				}
				default:
				{ 
					Metrics.LogEvent(
						"issue",
						new MetricEventParam("rewards",
							new MetricEventParam("NotAllowedOffer", "offer_"+(int)actionId)));
					this.actionId = ShopActionID.cars_sale_RegionC_50;
					saleAmount = 50; 
					break; 
				}
			}
		}

		public override void ApplayReward()
		{
			base.ApplayReward();
			// A failure while creating or adding the action is caught and does not leave
			// ApplayReward. The stack trace and a CantApplayOffer issue with the offer number are
			// logged instead.
			try
			{
				var actionCreated = ShopAction.Create(actionId);
				ShopAction.AddAction(actionCreated);
			}
			catch (System.Exception ex)
			{
				Metrics.LogError("Cant create reward special offer ", ex.StackTrace);
				Metrics.LogEvent(
					"issue",
						new MetricEventParam("rewards",
							new MetricEventParam("CantApplayOffer", "offer_"+(int)actionId)));
			}
		}

		public override string hintText
		{
			get
			{
				return Localization.GetString("card.type.offer");
			}
		}
		
		
		public static void AddToRouletteList(List<RandomStruct> resultList)
		{
            int weightBase = 700;
            // The flag starts true and is cleared by any owned car of class C. As a result, the
            // region C offers are added only when no owned car is class C, and both are added when
            // no cars are owned.
            bool haveClassC = true;
            Cars.Car.ForeachOwnedCar((car) =>
            {
                haveClassC &= (car.prefab.carClass != Cars.CarClass.C);
            });

            if (haveClassC)
            {
                resultList.Add(new RandomStruct(new SpecialOfferReward(ShopActionID.cars_sale_RegionC_25),
                    WeightReward.Lerp(weightBase, weightBase * 2, 0.3f),
                    WeightReward.Lerp(weightBase, weightBase * 2, 0.3f)));
                resultList.Add(new RandomStruct(new SpecialOfferReward(ShopActionID.cars_sale_RegionC_50),
                    weightBase, weightBase));
            }

            // Runs the same check for class D, independent of the class C result.
            bool haveClassD = true;
            Cars.Car.ForeachOwnedCar((car) =>
            {
                haveClassD &= (car.prefab.carClass != Cars.CarClass.D);
            });

            if (haveClassD)
            {
                resultList.Add(new RandomStruct(new SpecialOfferReward(ShopActionID.cars_sale_RegionD_25),
                    WeightReward.Lerp(weightBase, weightBase * 2, 0.2f),
                    WeightReward.Lerp(weightBase, weightBase * 2, 0.2f)));
                resultList.Add(new RandomStruct(new SpecialOfferReward(ShopActionID.cars_sale_RegionD_50),
                    weightBase, weightBase));
            }
		}
	}
}
