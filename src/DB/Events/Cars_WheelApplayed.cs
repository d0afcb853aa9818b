using DB.Cars;

namespace DB.Events
{
    /// <summary>
    /// A wheel model was put on the car; axle 0 is the front, 1 the rear.
    /// </summary>
    public class Cars_WheelApplayed : GameEvent
    {
        public readonly Cars.Car car;
        public readonly int model;
        public readonly int axle;
        public Cars_WheelApplayed(Cars.Car car, int model, int axle)
        {
            this.car = car;
            this.model = model;
            this.axle = axle;
        }
    }
}
