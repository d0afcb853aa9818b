namespace DB.Race
{
    /// <summary>
    /// The states advance in value order from waitPlayers (0) to go (6); folstart is 7.
    /// </summary>
    public enum SemophoreState
    {
        waitPlayers = 0,
        stady = 1,
        waitLaunch = 2,
        ready_1 = 3,
        ready_2 =4,
        ready_3 = 5,
        go = 6,
        folstart = 7,
        /// <summary>
        /// No lights yet: what the online server reports before the start sequence begins.
        /// </summary>
        none = 8
    }
}
