namespace DB.Events
{
    /// <summary>
    /// A race has ended; state is the player's progress in it (winner, times, shifting).
    /// </summary>
    public class Race_Ending : GameEvent
    {
        public readonly DB.Race.Race race;
        public readonly DB.Race.ProgressState state;
        public Race_Ending(DB.Race.Race race, DB.Race.ProgressState state)
        {
            this.race = race;
            this.state = state;
        }
    }
}
