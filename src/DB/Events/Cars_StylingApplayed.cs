using DB.Cars;

namespace DB.Events
{
    /// <summary>
    /// A styling variant was applied to a slot of the car.
    /// </summary>
    public class Cars_StylingApplayed : GameEvent
    {
        public readonly Cars.Car car;
        public readonly StylingSlots slot;
        public readonly int variant;
        public Cars_StylingApplayed(Cars.Car car, StylingSlots slot, int variant)
        {
            this.car = car;
            this.slot = slot;
            this.variant = variant;
        }
    }
}
