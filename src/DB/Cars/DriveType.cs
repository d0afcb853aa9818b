namespace DB.Cars
{
    /// <summary>
    /// Driven axle, as stored in the prefab data ("drvType.type").
    /// </summary>
    public enum DriveType
    {
        back = 0,
        front = 1,
        full = 2
    }
}
