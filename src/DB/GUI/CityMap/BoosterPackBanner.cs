/*
 * City map banner for a booster pack: it draws a background and a locale-specific title from the
 * map atlas, and a tap opens the premium shop with the auto partition.
 */
using DB.Environments;
using LanteTra;
using LanteTra.UI;

namespace DB.GUI.CityMap
{
    public class BoosterPackBanner : TexturedRect
    {
        DB.PremiumShop.Actions.Shop.Pack.BoosterPack packAction;

        public BoosterPackBanner(DB.PremiumShop.Actions.Shop.Pack.BoosterPack packAction)
        {
            this.packAction = packAction;

            var mapAtlas = MapViewNew.mapAtlas;

            SetSprite(mapAtlas["_boosterPack.back"]);

            var title_Name = "_boosterPack.text." + Localization.prefix;
            // Falls back to the English title sprite when the atlas has none for the current
            // prefix, e.g. prefix de without _boosterPack.text.de.
            var title_AtlasSprite = mapAtlas.ContainsSprite(title_Name) ? mapAtlas[title_Name] : mapAtlas["_boosterPack.text.en"];

            new TexturedRect().SetSprite(title_AtlasSprite).Style("top:0.01sh;right:0.002sh;").AppendTo(this);

            onTap += new EventHandler(BannerTap);
        }

        void BannerTap(Element pSender, Event pEvent)
        {
            PremiumShop.Shop.OpenShop(PremiumShop.ShopPartition.auto);
        }
    }
}
