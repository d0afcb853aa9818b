/*
 * A delegate that takes the timing by ref, so it can change the caller's float in place.
 */
namespace DB.Physic.Car
{
    public delegate void GearTimingProcessing(ref float timing);
}
