/*
 * Holds one public torque value, fullTorque, with no behavior.
 */
namespace DB.Physic.Car
{
    public class EngineDataStream
    {
        public float fullTorque;
    }
}
