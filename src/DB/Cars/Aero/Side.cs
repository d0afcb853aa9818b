namespace DB.Cars.Aero
{
    /// <summary>
    /// Side of the car a vinyl layer is projected on; saved with the layer as "side" and used as an
    /// index into the per-side viewport tables.
    /// </summary>
    public enum Side
    {
        left = 0,
        right = 1,
        top = 2,
        front = 3,
        back = 4,
        unknown = 5
    }
}
