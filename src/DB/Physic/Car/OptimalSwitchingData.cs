/*
 * Pairs a ShiftingType with float optimalRatios, optimalZone and goodZone values.
 */
namespace DB.Physic.Car
{
    public struct OptimalSwitchingData
    {
        public ShiftingType type;
        public float optimalRatios;
        public float optimalZone;
        public float goodZone;
    }
}
