namespace DB.Cars
{
    /// <summary>
    /// Nitro of a car: extra engine torque while it burns, for time seconds of full charge.
    /// </summary>
    public struct DriveNitrous
    {
        public bool enabled;
        public float time;
        public float torque;
    }
}
