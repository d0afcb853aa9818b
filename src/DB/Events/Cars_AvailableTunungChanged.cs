using DB.Cars;

namespace DB.Events
{
    /// <summary>
    /// The set of upgrades the car can install changed; available is the bit mask.
    /// </summary>
    public class Cars_AvailableTunungChanged : GameEvent
    {
        public readonly Cars.Car car;
        public readonly ulong available;
        public Cars_AvailableTunungChanged(Cars.Car car, ulong available)
        {
            this.car = car;
            this.available = available;
        }
    }
}
