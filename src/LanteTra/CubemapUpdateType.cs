namespace LanteTra
{
    /// <summary>
    /// How a CubemapRenderer refreshes: manual (and manualHD, at a higher resolution) only when
    /// Render is called; UpperHalfOFF / BottomHalfOFF every frame, each skipping one half of the
    /// faces so that two renderers (the two racers) share the work.
    /// </summary>
    public enum CubemapUpdateType
    {
        manual,
        manualHD,
        UpperHalfOFF,
        BottomHalfOFF
    }
}
