namespace DB.Cards
{
    /// <summary>
    /// Where a reward card was opened: among the race's reward cards or in a chest.
    /// </summary>
    public enum CardSource
    {
        race,
        chest
    }
}
