using DB.Cars;

namespace DB.Events
{
    /// <summary>
    /// An upgrade was installed on the car.
    /// </summary>
    public class Cars_UpgradeInstalled : GameEvent
    {
        public readonly Cars.Car car;
        public readonly UpgradeDesc upgrade;
        public Cars_UpgradeInstalled(Cars.Car car, UpgradeDesc upgrade)
        {
            this.car = car;
            this.upgrade = upgrade;
        }
    }
}
