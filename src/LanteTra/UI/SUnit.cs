namespace LanteTra.UI
{
    /// <summary>
    /// pixel is 0 and is the default unit.
    /// </summary>
    public enum SUnit
    {
        pixel,
        percent,
        uv,
        screenHeight,
        screenWidth,
        auto,
        invalid
    }
}
