/*
 * Opens three epic chests in a row, T2, then T3, then T4, when this offer is applied. Each chest
 * is built with its own random integer, and the base ApplayPackage runs only after the last chest
 * closes.
 */
using DB.Chest;
using DB.GUI.PremiumShop.Offers;
using UnityEngine;

namespace DB.PremiumShop.Actions.Febrary2018
{
    public class Chests_Epic : StoreProductAction
    {

    	/// <summary>
    	/// multiplyTimeBuy is passed here, as in the other chest and currency offers, while the bag
    	/// and artist offers pass blockAfterBuy.
    	/// </summary>
    	public Chests_Epic() : base(ShopActionID.feb2018_Chest_Epic, "Package.NY.Chest.Epic", ShopActionCollection.febrary_2018, 
            false, BoughtType.multiplyTimeBuy, Sale.sale_70)
    	{
    	}

	    public override string tileBackAsset
	    {
		    get { return "F18_Chests_Epic"; }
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
		    // Each Open receives the next step as its close callback, so a chest is created only
		    // after the previous one is done. A fresh value in [0, int.MaxValue) is drawn for each
		    // chest.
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
