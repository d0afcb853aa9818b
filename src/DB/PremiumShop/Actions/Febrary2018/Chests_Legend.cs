/*
 * Opens three legend chests in sequence, T2, then T3, then T4, when this offer is applied. Each
 * chest gets its own random integer, and the base ApplayPackage waits until the last chest closes.
 */
using DB.Chest;
using DB.GUI.PremiumShop.Offers;
using UnityEngine;

namespace DB.PremiumShop.Actions.Febrary2018
{
    public class Chests_Legend : StoreProductAction
    {

    	/// <summary>
    	/// This offer is sold with sale_55 and multiplyTimeBuy, whereas the epic chest offer uses
    	/// sale_70.
    	/// </summary>
    	public Chests_Legend() : base(ShopActionID.feb2018_Chest_Leg, "Package.NY.Chest.Legend", ShopActionCollection.febrary_2018, 
            false, BoughtType.multiplyTimeBuy, Sale.sale_55)
    	{
    	}

	    public override string tileBackAsset
	    {
		    get { return "F18_Chests_Leg"; }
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
		    // The chests are chained through their close callbacks, so T3 is built only after T2
		    // closes and T4 only after T3. A callback that never fires would stop the chain before
		    // base.ApplayPackage.
		    new Shop_Legend_T2(Random.Range(0, int.MaxValue)).Open(OpenChestSource.action, () =>
	        {
		        new Shop_Legend_T3(Random.Range(0, int.MaxValue)).Open(OpenChestSource.action, () =>
		        {
			        new Shop_Legend_T4(Random.Range(0, int.MaxValue)).Open(OpenChestSource.action, () =>
			        {
				        base.ApplayPackage();
			        });
		        });
	        });
        }
    }
}
