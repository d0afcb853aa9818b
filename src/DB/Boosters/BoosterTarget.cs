namespace DB.Boosters
{
    /// <summary>
    /// What a booster acts on: the car in the race, or the character (driver skills, economy).
    /// </summary>
    public enum BoosterTarget
    {
        car,
        character
    }
}
