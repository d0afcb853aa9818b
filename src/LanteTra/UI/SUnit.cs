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
        invalid,

        /// <summary>
        /// The default unit: pixels (Border checks a sprite's unit against it).
        /// </summary>
        defaultUnit = pixel,

        /// <summary>
        /// Pixels, as the font's embeds name them.
        /// </summary>
        prc = pixel
    }
}
