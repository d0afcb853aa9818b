using DB.Cars;

namespace DB.Events
{
    /// <summary>
    /// A new body paint was applied to the car.
    /// </summary>
    public class Cars_PaintApplayed : GameEvent
    {
        public readonly Cars.Car car;
        public readonly Paint paint;
        public Cars_PaintApplayed(Cars.Car car, Paint paint)
        {
            this.car = car;
            this.paint = paint;
        }
    }
}
