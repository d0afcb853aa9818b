namespace LanteTra.Common
{
    /// <summary>
    /// Unlock state of a styling tier: openned once the collection holds openningCount items.
    /// </summary>
    public class StylingCost
    {
        public bool openned;
        public int openningCount;
    }
}
