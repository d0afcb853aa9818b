namespace LanteTra
{
    /// <summary>
    /// Window states as environment states: a window (an environment such as the map view) is
    /// complete when its scene is ready.
    /// </summary>
    public static class WindowState
    {
        public const Environment_State complite = Environment_State.sceneReady;
    }
}
