namespace LanteTra.Common
{
    /// <summary>
    /// A physical quantity; holds the unit factors the car data is converted with.
    /// </summary>
    public interface IPhysicalValue
    {
        /// <summary>
        /// Revolutions per minute to radians per second: 2π / 60, so 6000 RPM is about 628 rad/s.
        /// </summary>
        public const float RPM2RADperSEC = (float)(2.0 * System.Math.PI / 60.0);

        /// <summary>
        /// Radians per second to revolutions per minute (60 / 2π).
        /// </summary>
        public const float RADperSEC2RPM = (float)(60.0 / (2.0 * System.Math.PI));
    }
}
