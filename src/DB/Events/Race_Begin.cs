namespace DB.Events
{
    /// <summary>
    /// A race is about to start; carries the race whose members and activity are set.
    /// </summary>
    public class Race_Begin : GameEvent
    {
        public readonly DB.Race.Race race;
        public Race_Begin(DB.Race.Race race)
        {
            this.race = race;
        }
    }
}
