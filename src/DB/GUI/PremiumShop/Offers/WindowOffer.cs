using DB.PremiumShop.Actions;

namespace DB.GUI.PremiumShop.Offers
{
    /// <summary>
    /// Tile of an offer that sells through its own window (ShopAction.OpenWindow): the offer's
    /// picture, and a tap opens the window.
    /// </summary>
    public class WindowOffer : OfferTile
    {
        public WindowOffer(TileSize size, ShopAction action, Sale sale) : base(size, action, sale)
        {
            SetName("WindowOffer");
            OnTap((s, e) =>
            {
                e.StopPropagation();
                action.OpenWindow();
            });
        }
    }
}
