namespace DB
{
    /// <summary>
    /// Where a resource or collection count change came from; unknown, the default, for spending
    /// and other changes with no named source.
    /// </summary>
    public enum ResourceSource
    {
        unknown,
        quest,
        craft,
        race,
        chest,
        roulette,
        premShop
    }
}
