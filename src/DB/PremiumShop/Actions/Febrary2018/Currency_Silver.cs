/*
 * Grants four Money rewards of 500000 each, 2000000 in all, through a CustomCards reveal, then
 * calls the base ApplayPackage. The offer is on a half-size tile.
 */
using System.Collections.Generic;
using DB.Chest;
using DB.GUI.PremiumShop.Offers;
using DB.Progress;
using DB.Progress.Rewards;

namespace DB.PremiumShop.Actions.Febrary2018
{
    public class Currency_Silver : StoreProductAction
    {

    	public Currency_Silver() : base(ShopActionID.feb2018_Currency_Silver, "Package.NY.Currency.Silver", ShopActionCollection.febrary_2018,
            false, BoughtType.multiplyTimeBuy, Sale.sale_65)
    	{
    	}

	    public override string tileBackAsset
	    {
		    get { return "F18_Currency_Silver"; }
	    }

	    public override int nominalExireTime
	    {
		    get { return 86400; }
	    }

	    public override TileSize tileSize
	    {
		    get { return TileSize.half; }
	    }

	    protected override void ApplayPackage()
	    {
		    // The capacity of 4 matches the loop count, so the list holds exactly four equal Money
		    // rewards.
		    List<ProgressReward> rewards = new List<ProgressReward>(4);
		    for(int i = 0; i < 4; i++)
			    rewards.Add(new Money(500000));
            // base.ApplayPackage is called straight after Open, not from its empty close callback,
            // so it runs without waiting for the reveal to finish.
            new CustomCards(rewards, "_gold").Open(OpenChestSource.action, ()=>{});
		    base.ApplayPackage();
        }
    }
}
