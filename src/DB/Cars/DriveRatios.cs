namespace DB.Cars
{
    /// <summary>
    /// Engine speeds in rad/s (the data gives RPM): load is where the clutch grips under throttle,
    /// unload is the idle the engine falls back to without load.
    /// </summary>
    public struct DriveRatios
    {
        public float load;
        public float unload;
    }
}
