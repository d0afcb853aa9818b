/*
 * Three price kinds: silver, gold or store; silver is 0.
 */
namespace DB.Environments
{
    public enum PriceType
    {
        silver,
        gold,
        store
    }
}
