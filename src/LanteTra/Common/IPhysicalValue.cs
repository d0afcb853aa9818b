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
    }
}
