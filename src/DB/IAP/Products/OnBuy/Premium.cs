/*
 * Three one-time premium purchases: the silver and gold products set the player's account type,
 * and the fuel product enables unlimited fuel. Each then runs the base completion callback so the
 * caller of BuyRequest is notified.
 */
using DB.Progress;

namespace DB.IAP.Products.OnBuy
{
	public class Premium_Silver : OneBuyProduct
	{
		public Premium_Silver()
			:base("premium_silver","Premium.Silver",15)
		{
		}

		public override void BuyAction ()
		{
			PlayerState.SetAccauntType (AccauntType.silver);
			base.BuyAction ();
		}
	}

	public class Premium_Gold : OneBuyProduct
	{
		public Premium_Gold()
			:base("premium_gold","Premium.Gold",30)
		{
		}

		public override void BuyAction ()
		{
			PlayerState.SetAccauntType (AccauntType.gold);
			base.BuyAction ();
		}
	}


	public class Unlomited_Fuel : OneBuyProduct
	{
		public Unlomited_Fuel()
			:base("inlimited_fuel","Premium.FuelUnlimited",11)
		{
		}

		public override void BuyAction ()
		{
            PlayerState.EnableUnlimitedFuel ();
			base.BuyAction ();
		}
	}


}
