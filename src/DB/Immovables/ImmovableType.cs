/*
 * Five immovable kinds, from gasStation to partShop, numbered 0 to 4.
 */
namespace DB.Immovables
{
    public enum ImmovableType
    {
        gasStation,
        tireShop,
        carWash,
        autoServis,
        partShop
    }
}
