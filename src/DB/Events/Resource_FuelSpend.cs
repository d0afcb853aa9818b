using DB.Activty;

namespace DB.Events
{
    /// <summary>
    /// Fuel was spent to race the given activity; delta is the fuel spent.
    /// </summary>
    public class Resource_FuelSpend : GameEvent
    {
        public readonly int delta;
        public readonly Activity activity;
        public Resource_FuelSpend(int delta, Activity activity)
        {
            this.delta = delta;
            this.activity = activity;
        }
    }
}
