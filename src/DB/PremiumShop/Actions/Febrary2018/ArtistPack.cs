/*
 * Opens every partition through LayerPrefab when the offer is applied, then hands control to the
 * StoreProductAction base step. It is an offer in the febrary_2018 collection and sits on a tall
 * tile.
 */
using DB.Chest;
using DB.Cars.Aero;
using DB.GUI.PremiumShop.Offers;

namespace DB.PremiumShop.Actions.Febrary2018
{
    public class ArtistPack : StoreProductAction
    {
        public ArtistPack() : base(ShopActionID.feb2018_Artist, "Package.NY.Artist", ShopActionCollection.febrary_2018, false, BoughtType.blockAfterBuy, Sale.sale_70)
        {
        }

        public override string tileBackAsset
        {
            get { return "F18_Artist"; }
        }

        public override int nominalExireTime
        {
            // 86400 equals 24 × 60 × 60. Every offer in this collection returns the same value.
            get { return 86400; }
        }

        public override TileSize tileSize
        {
            get { return TileSize.tall; }
        }

        protected override void ApplayPackage()
        {
            // Partitions are opened first. The base step runs only after OpenAllPartitions
            // returns, so both effects happen within the same call.
            LayerPrefab.OpenAllPartitions();
            base.ApplayPackage();
        }
    }
}
