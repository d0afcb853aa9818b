/*
 * Holds an int zoneRatios together with the floats bonusPower and bonusTime.
 */
namespace DB.Physic.Car
{
    public struct OptimalShiftingData
    {
        public int zoneRatios;
        public float bonusPower;
        public float bonusTime;
    }
}
