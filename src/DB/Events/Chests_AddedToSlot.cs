namespace DB.Events
{
    /// <summary>
    /// A chest was put into a storage slot.
    /// </summary>
    public class Chests_AddedToSlot : GameEvent
    {
        public readonly DB.Chest.Chest chest;
        public readonly int slot;
        public Chests_AddedToSlot(DB.Chest.Chest chest, int slot)
        {
            this.chest = chest;
            this.slot = slot;
        }
    }
}
