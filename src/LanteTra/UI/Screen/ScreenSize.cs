namespace LanteTra.UI.Screen
{
    /// <summary>
    /// The screen as the GUI measures it: the size of UnityEngine.Screen in pixels, as floats (so
    /// ratios don't truncate). LanteTra.UI.Screen is a namespace (the files that alias it use no
    /// member of it; a type of that name would clash with UnityEngine.Screen where both are in scope).
    /// </summary>
    public static class ScreenSize
    {
        public static float width
        {
            get { return UnityEngine.Screen.width; }
        }

        public static float height
        {
            get { return UnityEngine.Screen.height; }
        }

        public static float aspect
        {
            get { return width / height; }
        }

        public static float dpi
        {
            get { return UnityEngine.Screen.dpi; }
        }
    }
}
