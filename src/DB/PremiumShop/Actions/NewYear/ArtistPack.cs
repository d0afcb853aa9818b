/*
 * Opens every partition through LayerPrefab when the offer is applied, then hands over to the
 * StoreProductAction base step. It is an offer in the newYear_2019 collection and sits on a tall
 * tile.
 */
using DB.Chest;
using DB.Cars.Aero;
using DB.GUI.PremiumShop.Offers;

namespace DB.PremiumShop.Actions.NewYear
{
    public class ArtistPack : StoreProductAction
    {
        public ArtistPack() : base(ShopActionID.newYear_Artist, "Package.NY.Artist", ShopActionCollection.newYear_2019, false, BoughtType.blockAfterBuy, Sale.sale_70)
        {
        }

        public override string tileBackAsset
        {
            get { return "NY_Artist"; }
        }

        public override int nominalExireTime
        {
            // 86400 is 24 × 60 × 60. All offers in this collection return the same value.
            get { return 86400; }
        }

        public override TileSize tileSize
        {
            get { return TileSize.tall; }
        }

        protected override void ApplayPackage()
        {
            // OpenAllPartitions runs before the base step, so both have taken effect by the time
            // ApplayPackage returns.
            LayerPrefab.OpenAllPartitions();
            base.ApplayPackage();
        }
    }
}
