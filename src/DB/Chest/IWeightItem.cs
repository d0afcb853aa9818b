/*
 * Exposes one integer weight for each item through GetWeight.
 */
namespace DB.Chest
{
    public interface IWeightItem
    {
        int GetWeight();
    }
}
