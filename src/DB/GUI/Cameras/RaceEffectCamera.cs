using LanteTra.UI;

namespace DB.GUI.Cameras
{
    /// <summary>
    /// The race's 3D camera. A drag strip runs up to 804 m plus the run-out, so it sees farther
    /// than the garage camera.
    /// </summary>
    public class RaceEffectCamera : MainGameCamera
    {
        public const float farClip = 1500f;

        public RaceEffectCamera()
        {
            unityCamera.farClipPlane = farClip;
        }
    }
}
