using DB.Progress;

namespace DB.Events
{
    /// <summary>
    /// The character learned a perk.
    /// </summary>
    public class Character_Perk_Lerned : GameEvent
    {
        public readonly PerkID perk;
        public Character_Perk_Lerned(PerkID perk)
        {
            this.perk = perk;
        }
    }
}
