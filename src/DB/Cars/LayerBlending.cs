namespace DB.Cars
{
    /// <summary>
    /// How a vinyl layer is projected onto the aerography texture; the value is saved with the layer.
    /// </summary>
    public enum LayerBlending
    {
        singleColor = 0,
        doubleColor = 1,
        colored = 2,
        erase = 3
    }
}
