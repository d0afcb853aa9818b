namespace DB.Physic.Car
{
    /// <summary>
    /// Index of a wheel in CarPhysic.suspensionPhysic: 0 and 1 are the back (tail) axle, 2 and 3 the
    /// front (head); even indices sit on the +x (right) side.
    /// </summary>
    public enum SuspensionID
    {
        brW = 0,
        blW = 1,
        hrW = 2,
        hlW = 3
    }
}
