namespace DB.Physic.Car
{
    /// <summary>
    /// Which part of the player's car settings changed; listeners refresh only those parts.
    /// </summary>
    [System.Flags]
    public enum SettingsChangedMask
    {
        none = 0,
        suspension = 1 << 0,
        tire = 1 << 1,
        nitro = 1 << 2,
        gearbox = 1 << 3,
        everythings = suspension | tire | nitro | gearbox
    }
}
