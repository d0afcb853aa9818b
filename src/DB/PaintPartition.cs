namespace DB
{
    /// <summary>
    /// Group of car paints sold together in the garage (DB.Cars.Paint), in the garage's display
    /// order; unlocked one by one as the paint collection grows. The value is saved and sent as int.
    /// </summary>
    public enum PaintPartition
    {
        standart = 0,
        polish = 1,
        mate = 2,
        matallic = 3,
        pearl = 4,
        chamelion = 5,
        anodized = 6,
        chrome = 7,
        glass = 8
    }
}
