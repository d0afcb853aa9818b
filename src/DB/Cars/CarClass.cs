namespace DB.Cars
{
    /// <summary>
    /// Car class as stored in the prefab data ("shared.class"): 0 is A, the entry class.
    /// </summary>
    public enum CarClass
    {
        undefined = -1,
        A = 0,
        B = 1,
        C = 2,
        D = 3
    }
}
