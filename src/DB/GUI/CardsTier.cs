/*
 * Card tiers; none is 0, so a default value has no tier.
 */
namespace DB.GUI
{
    public enum CardsTier
    {
        none,
        normal,
        special,
        legendary,
        collection
    }
}
