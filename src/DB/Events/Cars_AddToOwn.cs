/*
 * Wraps one Cars.Car in a GameEvent, stored once by the constructor.
 */
namespace DB.Events
{
    public class Cars_AddToOwn : GameEvent
    {
        public readonly Cars.Car car;
        public Cars_AddToOwn(Cars.Car car)
        {
            this.car = car;
        }
    }
}
