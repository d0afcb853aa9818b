/*
 * Offer tile sizes numbered 1 to 4; zero is not a named size.
 */
namespace DB.GUI.PremiumShop.Offers
{
    public enum TileSize
    {
        full = 1,
        half = 2,
        huge = 3,
        tall = 4
    }
}
