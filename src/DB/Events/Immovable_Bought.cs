namespace DB.Events
{
    /// <summary>
    /// An immovable (gas station, car wash...) was bought.
    /// </summary>
    public class Immovable_Bought : GameEvent
    {
        public readonly Immovables.Immovable immovable;
        public Immovable_Bought(Immovables.Immovable immovable)
        {
            this.immovable = immovable;
        }
    }
}
