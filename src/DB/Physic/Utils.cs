namespace DB.Physic
{
    /// <summary>
    /// Unit factors of the car physics. The engine keeps its speed in "ratios", radians per second
    /// of the crankshaft; RPM appear only at the edges (data, gauges, sound).
    /// </summary>
    public static class Utils
    {
        public const float RPMToRatios = DB.Utils.RotationUnits.RPMToRadPerSec;
        public const float ratioToRPM = DB.Utils.RotationUnits.RadPerSecToRPM;
    }
}
