namespace DB.Events
{
    /// <summary>
    /// A region of the city map was opened; regionId counts from 1.
    /// </summary>
    public class Region_Opened : GameEvent
    {
        public readonly int regionId;
        public Region_Opened(int regionId)
        {
            this.regionId = regionId;
        }
    }
}
