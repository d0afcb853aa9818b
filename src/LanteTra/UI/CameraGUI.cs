using UnityEngine;

namespace LanteTra.UI {
    /// <summary>
    /// The GUI's camera as the screens see it: its size in GUI pixels (the screen's) and the
    /// camera itself, which GUI keeps (orthographic, one world unit a pixel, GUI layer only).
    /// </summary>
    public static class CameraGUI {
        public static float width {
            get { return GUI.screenWidth; }
        }

        public static float height {
            get { return GUI.screenHeight; }
        }

        public static Camera camera {
            get { return GUI.camera; }
        }
    }
}
