namespace DB.Events
{
    /// <summary>
    /// The free chest became available (opened) or was taken.
    /// </summary>
    public class Chests_FreeStateChanged : GameEvent
    {
        public readonly bool opened;
        public Chests_FreeStateChanged(bool opened)
        {
            this.opened = opened;
        }
    }
}
