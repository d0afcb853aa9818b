/*
 * Opens epic chests T2, T3 and T4 one after another when the offer is applied. Each chest is built
 * with its own random integer, and the base ApplayPackage waits until the last chest closes.
 */
using DB.Chest;
using DB.GUI.PremiumShop.Offers;
using UnityEngine;

namespace DB.PremiumShop.Actions.NewYear
{
    public class Chests_Epic : StoreProductAction
    {
        /// <summary>
        /// This offer is sold with multiplyTimeBuy and sale_70, unlike the bag offers, which pass
        /// blockAfterBuy.
        /// </summary>
        public Chests_Epic() : base(ShopActionID.newYear_Chest_Epic, "Package.NY.Chest.Epic", ShopActionCollection.newYear_2019, 
            false, BoughtType.multiplyTimeBuy, Sale.sale_70)
    	{
    	}

	    public override string tileBackAsset
	    {
		    get { return "NY_Chests_Epic"; }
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
            // Every chest is created inside the close callback of the one before, so they appear
            // strictly in the order T2, T3, T4. Each draws a new value in [0, int.MaxValue).
            new Shop_Epic_T2(Random.Range(0, int.MaxValue)).Open(OpenChestSource.action, () =>
	        {
		        new Shop_Epic_T3(Random.Range(0, int.MaxValue)).Open(OpenChestSource.action, () =>
		        {
			        new Shop_Epic_T4(Random.Range(0, int.MaxValue)).Open(OpenChestSource.action, () =>
			        {
				        base.ApplayPackage();
			        });
		        });
	        });
        }
    }
}
