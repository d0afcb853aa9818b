namespace DB.Events
{
    /// <summary>
    /// The race rewards were applied; silver is the silver the player got from them.
    /// </summary>
    public class Race_RewardApplay : GameEvent
    {
        public readonly DB.Race.Race race;
        public readonly int silver;
        public Race_RewardApplay(DB.Race.Race race, int silver)
        {
            this.race = race;
            this.silver = silver;
        }
    }
}
