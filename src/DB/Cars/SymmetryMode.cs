namespace DB.Cars
{
    /// <summary>
    /// Whether a vinyl layer is also drawn mirrored on the opposite side; saved as "sm".
    /// </summary>
    public enum SymmetryMode
    {
        disabled = 0,
        enabled = 1
    }
}
