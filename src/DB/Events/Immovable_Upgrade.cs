/*
 * Carries one Immovables.Immovable as this GameEvent's payload, set by the constructor and never
 * reassigned.
 */
namespace DB.Events
{
    public class Immovable_Upgrade : GameEvent
    {
        public readonly Immovables.Immovable immovable;
        public Immovable_Upgrade(Immovables.Immovable immovable)
        {
            this.immovable = immovable;
        }
    }
}
