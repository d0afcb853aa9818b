namespace DB.Cars
{
    /// <summary>
    /// Mirroring of a vinyl layer's mesh; saved with the layer as "fm".
    /// </summary>
    public enum FlipMode
    {
        off = 0,
        flipHorizontal = 1,
        flipVertical = 2
    }
}
