namespace DB.Events
{
    /// <summary>
    /// The player's race member is being prepared, before the race begins.
    /// </summary>
    public class Race_PlayerPrepare : GameEvent
    {
        public readonly DB.Race.RaceMember player;
        public readonly DB.Race.Race race;
        public Race_PlayerPrepare(DB.Race.RaceMember player, DB.Race.Race race)
        {
            this.player = player;
            this.race = race;
        }
    }
}
