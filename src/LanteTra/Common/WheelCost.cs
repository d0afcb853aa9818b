namespace LanteTra.Common
{
    /// <summary>
    /// Price and unlock state of a wheel model: openned once the collection holds openningCount
    /// items.
    /// </summary>
    public class WheelCost
    {
        public bool openned;
        public int openningCount;
        public int silverCost;
        public int goldCost;
    }
}
