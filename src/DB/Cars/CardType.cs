namespace DB.Cars
{
    /// <summary>
    /// Kind of car-look card a bonus card opens.
    /// </summary>
    public enum CardType
    {
        paint = 0,
        styling = 1
    }
}
