// Stand-in for Unity's UnityEngine.SpatialTracking.TrackedPoseDriver (drives a transform from a tracked device pose).
namespace UnityEngine.SpatialTracking
{
    /// <summary>
    /// Holds which device and pose drive its transform. The stand-in device reports no pose of its
    /// own (it has no camera feed); an AR device (AR_DEVICE) tilts it down at the floor it sees.
    /// </summary>
    public class TrackedPoseDriver : MonoBehaviour
    {
        public enum DeviceType
        {
            GenericXRDevice = 0,
            GenericXRController = 1,
            GenericXRRemote = 2
        }

        public enum TrackedPose
        {
            LeftEye = 0,
            RightEye = 1,
            Center = 2,
            Head = 3,
            LeftPose = 4,
            RightPose = 5,
            ColorCamera = 6,
            DepthCameraDeprecated = 7,
            FisheyeCameraDeprected = 8,
            DeviceDeprecated = 9,
            RemotePose = 10
        }

        public DeviceType deviceType { get; set; }
        public TrackedPose poseSource { get; set; }

        /// <summary>True when the pose is one the device type has.</summary>
        public bool SetPoseSource(DeviceType deviceType, TrackedPose pose)
        {
            bool valid;
            switch (deviceType)
            {
                case DeviceType.GenericXRDevice:
                    valid = pose <= TrackedPose.ColorCamera;
                    break;
                case DeviceType.GenericXRController:
                    valid = pose == TrackedPose.LeftPose || pose == TrackedPose.RightPose;
                    break;
                default:
                    valid = pose == TrackedPose.RemotePose;
                    break;
            }
            if (!valid)
                return false;
            this.deviceType = deviceType;
            poseSource = pose;
            return true;
        }
    }
}
