/*
 * Grants five 2000-gold rewards, 10000 gold in all, through a CustomCards reveal, then calls the
 * base ApplayPackage. The offer is on a half-size tile.
 */
using System.Collections.Generic;
using DB.Chest;
using DB.GUI.PremiumShop.Offers;
using DB.Progress;
using DB.Progress.Rewards;

namespace DB.PremiumShop.Actions.Febrary2018
{
    public class Currency_Gold : StoreProductAction
    {

    	public Currency_Gold() : base(ShopActionID.feb2018_Currency_Gold, "Package.NY.Currency.Gold", ShopActionCollection.febrary_2018,
            false, BoughtType.multiplyTimeBuy, Sale.sale_65)
    	{
    	}

	    public override string tileBackAsset
	    {
		    get { return "F18_Currency_Gold"; }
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
		    // The capacity of 5 matches the five entries the loop adds.
		    List<ProgressReward> rewards = new List<ProgressReward>(5);
		    for(int i = 0; i < 5; i++)
			    rewards.Add(new Gold(2000));
            // The close callback is empty, and base.ApplayPackage runs right after Open returns.
            // Unlike the bag offers, the base step here does not wait for the cards to be closed.
            new CustomCards(rewards, "_gold").Open(OpenChestSource.action, ()=>{});
		    base.ApplayPackage();
        }
    }
}
