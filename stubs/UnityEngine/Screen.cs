// Stand-in for Unity's Screen: a display whose size the host sets (pixels, origin bottom-left).
namespace UnityEngine
{
    public static class Screen
    {
        static int s_width = 1280;
        static int s_height = 720;

        public static int width { get { return s_width; } }
        public static int height { get { return s_height; } }
        public static float dpi { get; internal set; } = 320f;
        public static Rect safeArea { get { return new Rect(0f, 0f, s_width, s_height); } }

        /// <summary>Host: the size of the display in pixels.</summary>
        internal static void SetSize(int w, int h)
        {
            s_width = w > 0 ? w : 1;
            s_height = h > 0 ? h : 1;
        }
    }
}
