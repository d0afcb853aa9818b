namespace DB.Cars
{
    /// <summary>
    /// Groups of wheel models in the wheel shop; each group is unlocked as a whole.
    /// </summary>
    public enum WheelsPartition
    {
        standart = 0,
        sport = 1,
        rays = 2
    }
}
