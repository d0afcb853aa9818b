namespace DB.Events
{
    /// <summary>
    /// The loaded game is about to begin in the garage. A listener that starts the game its own
    /// way (first car choice, career start) cancels it, and the caller then does nothing more.
    /// </summary>
    public class Common_BeginGame : GameEvent
    {
        public bool canceled { get; private set; }

        public void Cancel()
        {
            canceled = true;
        }
    }
}
