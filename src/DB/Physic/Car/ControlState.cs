/*
 * One set of car inputs: throttle, nitro switch, steer angle and selected gear.
 */
namespace DB.Physic.Car
{
    public struct ControlState
    {
        public float throttle;
        public bool nitroEnabled;
        public float steerAngle;
        public int selectedGear;
    }
}
