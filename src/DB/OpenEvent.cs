namespace DB
{
    /// <summary>
    /// Where a craft recipe is first found: the kind of race (or a quest) whose reward opens it.
    /// none, the default, marks a recipe that no event opens.
    /// </summary>
    public enum OpenEvent
    {
        none,
        quest,
        randomRace,
        ladderRace,
        bossRace
    }
}
