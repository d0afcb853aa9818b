using DB.Chest;

namespace DB.Events
{
    /// <summary>
    /// A chest was opened, from the storage, the shop or a reward.
    /// </summary>
    public class Chests_Opened : GameEvent
    {
        public readonly DB.Chest.Chest chest;
        public readonly OpenChestSource source;
        public Chests_Opened(DB.Chest.Chest chest, OpenChestSource source)
        {
            this.chest = chest;
            this.source = source;
        }
    }
}
