namespace DB.Utils
{
    /// <summary>
    /// Rotation speed units: revolutions per minute and radians per second.
    /// </summary>
    public static class RotationUnits
    {
        public const float RPMToRadPerSec = (float)(2.0 * System.Math.PI / 60.0);
        public const float RadPerSecToRPM = (float)(60.0 / (2.0 * System.Math.PI));
    }
}
