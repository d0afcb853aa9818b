namespace DB.Cars.Cockpit
{
    /// <summary>
    /// Unit factors for the cockpit gauges and the car's engine data.
    /// </summary>
    public static class CONVERTER
    {
        /// <summary>
        /// Revolutions per minute to radians per second (2π / 60).
        /// </summary>
        public const float RPM2RAD_PER_SEC = LanteTra.Common.IPhysicalValue.RPM2RADperSEC;
    }
}
